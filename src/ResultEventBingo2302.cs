/*
 * Runs a bingo event after a result. It loads the event data and the user's saved progress, draws
 * one to three random numbers from the current 4x4 card, reveals them, and checks for completed
 * lines. On a bingo it grants one reward and moves the saved progress to the next card. MainEvent
 * drives everything in a fixed order: Init reads data, picks numbers and prepares images, then
 * card setup, title, ball reveal, hit marking and the line check run as chained coroutines. Any
 * missing data or mismatched count sets m_IsNotStart, and MainEvent then ends before the object is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UJKNET;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame;
using ChaseGame.UserData;
using ChaseGame.Timer;
using UJKNET.UjkXrpcModuleTypes;


/// <summary>
/// Plugs into ResultEventBase through MainEvent and the two image overrides; Init fills all per-run
/// state, so fields such as m_CurrentPattern and the line lists are empty until MainEvent has
/// started.
/// </summary>
public class ResultEventBingo2302 : ResultEventBase
{
    /// <summary>
    /// Master data looked up by eventId; its reward list is indexed by the card number clamped to
    /// m_ExThreshold.
    /// </summary>
    SystemEventData2302bingo m_EventData;
    /// <summary>
    /// Saved progress: bingoCard counts completed cards and numbers holds the numbers drawn on the
    /// current card; this class changes both and sets dirty at the end of MainEvent.
    /// </summary>
    Event2302Data m_SaveEventData;
    private string eventId = "2302bingo";
    [SerializeField] private Animator m_OpenEventAnim; // イベントオープンアニメーション
    [SerializeField] private Animator m_TitleOpeningAnim; // 初回用タイトルアニメーション
    [SerializeField] private Animator m_TitleOpeningEfectAnim; // 初回用タイトルエフェクトアニメーション
    [SerializeField] private Animator m_TitleAnim; // 2回目以降用タイトルアニメーション
    [SerializeField] private Animator m_TitleEfectAnim; // 2回目以降用タイトルエフェクトアニメーション
    [SerializeField] private Animator m_BingoEffectAnim; // ビンゴ演出アニメーション
    [SerializeField] private Animator m_BingoTextAnim;
    [SerializeField] private Image m_BingoCard; // ビンゴイメージカード
    /// <summary>
    /// Indexed by bingoCard clamped to 0..8, so card 8 and every later card share the ninth sprite.
    /// </summary>
    [SerializeField] private List<Sprite> m_BingoCardList = new List<Sprite>(); // カードグラフィックリスト
    [SerializeField] private Image m_NowRewardItem; // 賞品イメージ（メイン）
    [SerializeField] private Image m_NowRewardIcon; // アイコンイメージ（メイン）
    [SerializeField] private List<Image> m_RewardItems; // 賞品リスト
    [SerializeField] private List<Image> m_GetRewardItems; // 獲得済マークリスト
    /// <summary>
    /// Single slider used only for COUNT1, where exactly one number is drawn.
    /// </summary>
    [SerializeField] private BingoNumberObjController m_Number1List; // No1スライダー
    /// <summary>
    /// Used for COUNT2; ShowBingoBall addresses elements 0 and 1 directly, and SetBingoNumber
    /// requires the count to equal the numbers drawn.
    /// </summary>
    [SerializeField] private List<BingoNumberObjController> m_Number2List; // No2スライダー
    /// <summary>
    /// Used for COUNT3; ShowBingoBall addresses elements 0 to 2 directly.
    /// </summary>
    [SerializeField] private List<BingoNumberObjController> m_Number3List; // No3スライダー
    /// <summary>
    /// One cell per card slot, in the same row-major order as m_CurrentPattern; ShowHitNumber
    /// matches numbers through these cells' Number values.
    /// </summary>
    [SerializeField] private List<BingoNumberObjController> m_OffNumberList; // オフNumberリスト
    /// <summary>
    /// Index-aligned with m_OffNumberList; these cells play the cover and effect animations, and
    /// Init aborts unless both lists have as many entries as the pattern (16).
    /// </summary>
    [SerializeField] private List<BingoNumberObjController> m_OpenNumberList; // オープンNumberリスト
    [SerializeField] private ItemAcquisitionPopup m_itemAcquisitionPopup;
    [SerializeField] private SkillAbilityLevelupDialog skillAbilityLevelupDialog;
    [SerializeField] private ButtonTrigger m_SkipEventPopupTrigger;
    [SerializeField] private ButtonTrigger m_SkipItemPopupTrigger;
    [SerializeField] private TextMeshProUGUI m_PeriodText;
    [SerializeField, HeaderAttribute("ビンゴカード表示後から番号表示までの間隔 [sec]")] // ビンゴカード表示後から番号表示までの間隔
    float m_BeteweenWaitTime = 0.5f;
    [SerializeField, Range(0f, 3.5f), HeaderAttribute("ナンバーオープン途中までスキップする")]
    float m_SkipWaitTIme; // ナンバーオープン途中までスキップする
    private const int m_MaxHigh = 4;
    private const int m_MaxWidth = 4;
    /// <summary>
    /// Bound for the row loop in SetBingLines; with m_MaxWidth 4 it yields row starts 0, 4, 8 and
    /// 12.
    /// </summary>
    private const int m_MaxNumber = 16; // 1~16のNumberまである
    /// <summary>
    /// Card layouts in row-major order: entry i sits in row i / 4, column i % 4. A card uses layout
    /// bingoCard % 8, so card 9 reuses layout 1.
    /// </summary>
    private List<List<int>> m_bingoCardPattern = new List<List<int>>
        {
            new List<int>{ 12, 6, 3, 16, 4, 13, 9, 11, 10, 7, 5, 2, 1, 14, 8, 15 },
            new List<int>{ 11, 15, 1, 5, 2, 8, 6, 12, 16, 9, 13, 7, 3, 14, 4, 10 },
            new List<int>{ 11, 2, 13, 4, 12, 3, 5, 14, 1, 15, 16, 7, 10, 9, 6, 8 },
            new List<int>{ 1, 7, 2, 8, 12, 16, 13, 3, 6, 14, 15, 9, 11, 5, 10, 4 },
            new List<int>{ 1, 16, 5, 12, 6, 11, 2, 15, 3, 14, 7, 10, 8, 9, 4, 13 },
            new List<int>{ 14, 12, 10, 16, 6, 4, 2, 8, 15, 13, 11, 9, 7, 5, 3, 1 },
            new List<int>{ 9, 1, 10, 2, 3, 11, 4, 12, 13, 5, 14, 6, 7, 15, 8, 16 },
            new List<int>{ 16, 12, 9, 13, 2, 6, 7, 3, 14, 10, 11, 15, 4, 8, 5, 1 },
        };

    /// <summary>
    /// Numbers already drawn on the current card; Init points it at the saved list itself, so
    /// appending here also changes m_SaveEventData.numbers.
    /// </summary>
    private List<int> m_DrewList = new List<int>(); // 引き済みナンバー
    /// <summary>
    /// Card numbers not drawn yet; GetBingoNumber removes each pick so one round never draws a
    /// number twice.
    /// </summary>
    private List<int> m_RemainNumberList = new List<int>(); // 残っているナンバー
    /// <summary>
    /// Numbers drawn in this run, in draw order, which is the order the sliders show them.
    /// </summary>
    private List<int> m_GetNumberList; // 獲得したビンゴナンバー
    /// <summary>
    /// Layout chosen for the current card; all line lists and cell numbers are derived from it.
    /// </summary>
    private List<int> m_CurrentPattern; // 配置パターン

    /// <summary>
    /// Four columns, each listing its four numbers top to bottom; filled once by SetBingLines.
    /// </summary>
    private List<List<int>> m_VerticalLineNumber = new List<List<int>>();   // 縦ライン番号
    /// <summary>
    /// Four rows, each listing its four numbers left to right.
    /// </summary>
    private List<List<int>> m_HorizontalLineNumber = new List<List<int>>(); // 横ライン番号
    /// <summary>
    /// Two diagonals: cells 0,5,10,15 (s1) and cells 3,6,9,12 (s2).
    /// </summary>
    private List<List<int>> m_SlashLineNumber = new List<List<int>>();      // 斜めライン番号

    /// <summary>
    /// Balls per run on cards 0 to 7; an MVP run adds one more.
    /// </summary>
    int m_DrawCount = 2; // 引く数

    /// <summary>
    /// Balls per run once bingoCard reaches m_ExThreshold.
    /// </summary>
    int m_ExDrawCount = 1; // カードが異なる場合の引く数
    /// <summary>
    /// Also serves as the clamp limit for reward and sprite indices and as the modulus for choosing
    /// a layout.
    /// </summary>
    int m_ExThreshold = 8; // この番号以上に到達したらカードを少し変える

    /// <summary>
    /// Chooses the slider set, the open-event trigger ("in1" to "in3") and the ball animation;
    /// GetBingoNumber may lower it when the card runs out of numbers.
    /// </summary>
    OpenType m_OpenType; // オープンタイプ
    TimerSystem m_timerSystem; // タイマーシステム
    /// <summary>
    /// Duration given to StartTimer, to the skill dialog and to the popup waits in ShowGetReward.
    /// </summary>
    [SerializeField] float m_EventEndTime = 10f;

    /// <summary>
    /// Set in Init only when no number has been drawn and bingoCard is 0; it selects the longer
    /// first-time title.
    /// </summary>
    bool m_IsFirst; // true = 初回 | false = 2回目以降
    /// <summary>
    /// Abort flag set by Init, SetBingoNumber or GetBingoNumber; MainEvent checks it right after
    /// Init.
    /// </summary>
    bool m_IsNotStart;
    /// <summary>
    /// Number of balls shown this run: COUNT1 to COUNT3 map to one to three, and INVALID is never
    /// assigned here.
    /// </summary>
    enum OpenType
    {
        INVALID,
        COUNT1, // 1回目
        COUNT2, // 2回目
        COUNT3, //　3回目
    }

    /// <summary>
    /// ビンゴライン
    /// </summary>
    enum BingoLine
    {
        /// <summary>
        /// NONE is 0, so v1..v4 are 1..4, h1..h4 are 5..8, s1 is 9 and s2 is 10. ShowBingoLine uses
        /// these values as Animator layer indices and the names as trigger names.
        /// </summary>
        NONE,
        v1, v2, v3, v4,
        h1, h2, h3, h4,
        s1, s2
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    IEnumerator Init()
    {
        // No running event means nothing to show, so the run ends without drawing.
        m_EventData = SystemDataManager.Instance.GetEventData<SystemEventData2302bingo>(eventId); // 開催中のイベント情報を取得
        if (m_EventData == null)
        {
            m_IsNotStart = true;
            yield break;
        }

        // Saved progress is required, because drawn numbers and the card index come from it.
        m_SaveEventData = XrpcDataManager.Instance.EventData.Event2302; // ユーザーデータ取得
        if (m_SaveEventData == null)
        {
            m_IsNotStart = true;
            yield break;
        }

        // Found three levels up by child name; popup waits depend on this timer.
        m_timerSystem = transform.parent.parent.parent.Find("TimerSystem").GetComponent<TimerSystem>(); // タイマーシステム取得
        if (m_timerSystem == null)
        {
            m_IsNotStart = true;
            yield break;
        }

        // The reward index is clamped to at most m_ExThreshold (8), so at least nine rewards are
        // needed for reward[8] to exist.
        if (m_EventData.reward.Count <= m_ExThreshold) // この場合はありない
        {
            m_IsNotStart = true;
            yield break;
        }

        // Starting and then pausing at once prepares a countdown of m_EventEndTime; it only runs
        // while a later step resumes it.
        m_timerSystem.StartTimer(m_EventEndTime);
        m_timerSystem.PauseTimer();

        // Assigns the saved list itself rather than a copy, so the round's draws appended in
        // ShowHitNumber land in the saved data.
        m_DrewList = m_SaveEventData.numbers;
        if (m_DrewList == null)
        {
            // A missing saved list is replaced by an empty one and stored back, so both references
            // keep pointing to the same list.
            m_DrewList = new List<int>();
            m_SaveEventData.numbers = m_DrewList;
        }

        // 期間表示
        m_PeriodText.text = TimeConterter.ToFormatOneMinAgo(TimeConterter.ToLocalizedDateTime(m_EventData.stoptime), "M/d H:mm") + "まで実施中！";
        // カードイメージを更新
        m_BingoCard.sprite = m_BingoCardList[Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold)];
        // 初回か判定
        m_IsFirst = (m_DrewList.Count > 0 || m_SaveEventData.bingoCard != 0) ? false : true;

        // カレントパターン決定
        m_CurrentPattern = m_bingoCardPattern[m_SaveEventData.bingoCard % m_ExThreshold];

        // 残りの番号を取得
        m_RemainNumberList = GetNotMatchNum(m_CurrentPattern, m_DrewList);

        // ビンゴライン番号をセット
        SetBingLines();

        // 回数を計算
        int drawCount = 0;
        // Cards 0..7 draw two balls (COUNT2), or three when isMvp is set (COUNT3); card 8 and
        // later draw one (COUNT1). For example, bingoCard 9 gives one ball on layout 9 % 8 = 1.
        if (m_SaveEventData.bingoCard < m_ExThreshold)
        {
            // isMvp comes from the base class; it only matters before the card threshold is
            // reached.
            if (isMvp)
            {
                // MVPの場合は+1(以下の変数)
                m_OpenType = OpenType.COUNT3;
                drawCount = m_DrawCount + 1;
            }
            else
            {
                m_OpenType = OpenType.COUNT2;
                drawCount = m_DrawCount;
            }
        }
        else
        {
            // 難易度が上昇した場合は回数を変更
            m_OpenType = OpenType.COUNT1;
            // From card 8 onward the reward index also stays at 8, so every later card repeats the
            // same reward.
            drawCount = m_ExDrawCount;
        }


        // ビンゴの番号を取得
        m_GetNumberList = GetBingoNumber(drawCount);
        // An empty result means nothing was left to draw or the count was out of range;
        // GetBingoNumber has already set the flag.
        if (!m_GetNumberList.Any())
        {
            m_IsNotStart = true;
            yield break;
        }

        // オフ番号数とオープン番号数は一致している必要がある(等しくなければバグ)
        if (m_OffNumberList.Count != m_CurrentPattern.Count || m_OpenNumberList.Count != m_CurrentPattern.Count)
        {
            // Cell lists that do not match the layout size would break the index-aligned loops in
            // SetBingoCard and ShowHitNumber.
            m_IsNotStart = true;
            yield break;
        }

        // 賞品イメージをセット
        yield return SetRewardImg();

        // ビンゴナンバーをセット
        SetBingoNumber();
    }


    /// <summary>
    /// ビンゴライン番号をセット
    /// </summary>
    void SetBingLines()
    {
        // 縦ライン
        for (int widthIdx = 0; widthIdx < m_MaxWidth; widthIdx++)
        {
            // Column widthIdx takes cells widthIdx, +4, +8 and +12; for layout 0, column 0 is 12,
            // 4, 10, 1.
            m_VerticalLineNumber.Add(
                new List<int>() {
                    m_CurrentPattern[widthIdx + (m_MaxWidth * 0)],
                    m_CurrentPattern[widthIdx + (m_MaxWidth * 1)],
                    m_CurrentPattern[widthIdx + (m_MaxWidth * 2)],
                    m_CurrentPattern[widthIdx + (m_MaxWidth * 3)],
                });
        }
        // 横ライン
        for (int highIdx = 0; highIdx < m_MaxNumber; highIdx += m_MaxWidth)
        {
            // Row starting at highIdx takes four consecutive cells; for layout 0, the first row is
            // 12, 6, 3, 16.
            m_HorizontalLineNumber.Add(
                new List<int>() {
                    m_CurrentPattern[highIdx + 0],
                    m_CurrentPattern[highIdx + 1],
                    m_CurrentPattern[highIdx + 2],
                    m_CurrentPattern[highIdx + 3],
                });
        }
        // 斜めライン
        m_SlashLineNumber.Add(
            new List<int>()
            {
                m_CurrentPattern[0],
                m_CurrentPattern[5],
                m_CurrentPattern[10],
                m_CurrentPattern[15],
            }
        );
        // This is the anti-diagonal, cells 3, 6, 9 and 12; for layout 0 it is 16, 9, 7, 1, and the
        // diagonal added above is 12, 13, 5, 15.
        m_SlashLineNumber.Add(
            new List<int>()
            {
                m_CurrentPattern[3],
                m_CurrentPattern[6],
                m_CurrentPattern[9],
                m_CurrentPattern[12],
            }
        );
    }

    /// <summary>
    /// 賞品イメージをセット
    /// </summary>
    /// <returns></returns>
    IEnumerator SetRewardImg()
    {
        // アイコンテクスチャをロード
        yield return m_itemIconPool.Reload(m_EventData.reward);

        // ItemIconPoolを設定
        m_itemAcquisitionPopup.ItemIconPool = m_itemIconPool;

        // 景品画像をセット
        int length = m_RewardItems.Count < m_EventData.reward.Count ? m_RewardItems.Count : m_EventData.reward.Count;
        // Runs over the smaller of the slot count and the reward count, so extra slots keep their
        // old sprite; m_GetRewardItems is indexed by the same idx.
        for (int idx = 0; idx < length; idx++)
        {
            // The pool was reloaded with the rewards just above, so renting by reward key should
            // find a loaded icon.
            m_RewardItems[idx].sprite = m_itemIconPool.Rent(m_EventData.reward[idx]);
            // 現在のカードより前なら獲得済マークを出す
            if (idx < m_SaveEventData.bingoCard) 
            {
                // bingoCard counts cleared cards, so with bingoCard 3 the slots 0, 1 and 2 show
                // the obtained mark.
                m_GetRewardItems[idx].enabled = true;
            }
            else
            {
                // Cleared explicitly so the mark state does not depend on how the scene was
                // authored.
                m_GetRewardItems[idx].enabled = false;
            }

        }
        // 現在アイテムを指定
        SelectActiveImg(m_EventData.reward[Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold)]);
    }

    /// <summary>
    /// アイテム画像をセット
    /// </summary>
    protected override void SetActiveItemImage()
    {
        
        // Shows the item image and hides the icon image; SetActiveIconImage does the reverse, so
        // only one is visible.
        m_NowRewardItem.enabled = true;
        m_NowRewardIcon.enabled = false;
        // Uses the same clamped index as the rest of the class, so from card 8 onward this is
        // always reward[8].
        m_NowRewardItem.sprite = m_itemIconPool.Rent(m_EventData.reward[Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold)]);
    }

    /// <summary>
    /// アイコン画像をセット
    /// </summary>
    protected override void SetActiveIconImage()
    {
        // Counterpart of SetActiveItemImage: the icon image becomes visible and the item image is
        // hidden.
        m_NowRewardItem.enabled = false;
        m_NowRewardIcon.enabled = true;
        m_NowRewardIcon.sprite = m_itemIconPool.Rent(m_EventData.reward[Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold)]);
    }

    /// <summary>
    /// ビンゴナンバーをセット
    /// </summary>
    void SetBingoNumber()
    {
        // Puts this run's numbers on the slider set for m_OpenType; any size mismatch sets the
        // abort flag, which MainEvent checks after Init.
        switch (m_OpenType)
        {
            case OpenType.COUNT1:
                // COUNT1 needs exactly one drawn number.
                if (m_GetNumberList.Count == 1)
                {
                    // No1に取得した値を表示出来る
                    m_Number1List.SetNumberImg(m_GetNumberList[0]);
                }
                else
                {
                    m_IsNotStart = true;
                }
                break;
            case OpenType.COUNT2:
                // The list size must equal the draw count, so after a downgrade in GetBingoNumber
                // from three draws to two, COUNT2 still finds two numbers.
                if (m_Number2List.Count == m_GetNumberList.Count)
                {
                    // No2分取得していたら表示させる
                    for (int idx = 0; idx < m_Number2List.Count; idx++)
                    {
                        m_Number2List[idx].SetNumberImg(m_GetNumberList[idx]);
                    }
                }
                else
                {
                    m_IsNotStart = true;
                }
                break;
            case OpenType.COUNT3:
                // Only reachable with three draws, which requires isMvp on a card below the
                // threshold.
                if (m_Number3List.Count == m_GetNumberList.Count)
                {
                    // No3分取得していたら表示させる
                    for (int idx = 0; idx < m_Number3List.Count; idx++)
                    {
                        m_Number3List[idx].SetNumberImg(m_GetNumberList[idx]);
                    }
                }
                else
                {
                    m_IsNotStart = true;
                }
                break;
            default:
                // INVALID or an unknown value cannot be shown, so the run aborts.
                m_IsNotStart = true;
                break;
        }
    }


    /// <summary>
    /// ビンゴカードの装飾を行う
    /// </summary>
    /// <returns></returns>
    IEnumerator SetBingoCard()
    {
        // Writes each layout number into both cell objects at the same index, which keeps the two
        // lists aligned for ShowHitNumber.
        for (int idx = 0; idx < m_CurrentPattern.Count; idx++)
        {
            // 番号をセットする
            m_OffNumberList[idx].SetNumberImg(m_CurrentPattern[idx]);
            m_OpenNumberList[idx].SetNumberImg(m_CurrentPattern[idx]);

            // 引いていた場合は開けておく
            if (m_DrewList.Contains(m_CurrentPattern[idx]))
            {
                // Cells drawn in earlier runs get their cover put back one at a time, since each
                // yield waits for that cell before moving to the next.
                yield return m_OpenNumberList[idx].OpenedCoverAnim("in");
            }
        }
    }

    /// <summary>
    /// Entry point called by the result flow; the steps below are strictly sequential, each waiting
    /// for the previous coroutine.
    /// </summary>
    public override IEnumerator MainEvent()
    {
        // Init loads data and also commits this run's random draw before anything is displayed.
        yield return Init();
        // Any failed check in Init, GetBingoNumber or SetBingoNumber ends here, with the object
        // still inactive and no BGM started.
        if (m_IsNotStart)
        {
            yield break;
        }

        // Activated only after a successful Init, so a failed run never appears on screen.
        transform.gameObject.SetActive(true);

        OBLAZAAudio.PlayMenuBgm("BGM_EVENT2", null);

        // Restores the card's earlier progress before the title, so earlier hits are already open.
        yield return SetBingoCard();

        yield return ShowOpeningAnim();

        yield return ShowOpenEvent();

        yield return ShowBingoBall();

        yield return ShowHitNumber();

        yield return ShowBingoLine();

        // Marks the saved data for persistence after the line check, which may have advanced
        // bingoCard and reset numbers.
        m_SaveEventData.dirty = true;
        OBLAZAAudio.StopBgm("BGM_EVENT2", 1f);
    }

    /// <summary>
    /// 開始アニメーション
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowOpeningAnim()
    {
        // The first-time title waits for input after its intro; later runs play a shorter title
        // with no wait.
        if (m_IsFirst)
        {
            m_TitleOpeningAnim.SetTrigger("in");
            m_TitleOpeningEfectAnim.SetTrigger("in");
            yield return AnimatorUtil.CoWaitForAnimation(m_TitleOpeningAnim);

            // Passes 10 seconds and a condition that becomes true on the skip button (with an
            // input sound) or on the decide input.
            yield return new ChaseGame.WaitWithCondition(10f, () =>
            {
                if(m_SkipEventPopupTrigger.IsTriggered)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }

                return UJKIO.IsDecideTrigger();
            });

            // Plays the outro and waits for it, so the card is not covered by the title.
            m_TitleOpeningAnim.SetTrigger("out");
            yield return AnimatorUtil.CoWaitForAnimation(m_TitleOpeningAnim);
        }
        else
        {
            // Later runs only play the intro; no outro trigger is sent on this path.
            m_TitleAnim.SetTrigger("in");
            m_TitleEfectAnim.SetTrigger("in");
            yield return AnimatorUtil.CoWaitForAnimation(m_TitleAnim);
        }

        // Short fixed gap before the open-event animation.
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// オープンイベント
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowOpenEvent()
    {
        // The trigger name carries the ball count, e.g. COUNT3 fires "in3".
        switch (m_OpenType)
        {
            case OpenType.COUNT1:
                m_OpenEventAnim.SetTrigger("in1");
                break;
            case OpenType.COUNT2:
                m_OpenEventAnim.SetTrigger("in2");
                break;
            case OpenType.COUNT3:
                m_OpenEventAnim.SetTrigger("in3");
                break;
            default:
                // An unexpected type logs an error and ends this step without the usual pause;
                // MainEvent still continues to the next step.
                Debug.LogError("Bingo:IrregularOpenType");
                yield break;
        }
        yield return new WaitForSeconds(m_BeteweenWaitTime); // 調整
    }

    /// <summary>
    /// Bingo番号表示アニメーション
    /// </summary> 
    IEnumerator ShowBingoBall()
    {
        // Starts the ball reveal on every slider of the chosen set, then skips each animation
        // ahead by m_SkipWaitTIme.
        switch (m_OpenType)
        {
            case OpenType.COUNT1:
                m_Number1List.StartCoverAnim("out");
                m_Number1List.StartEfectAnim("in");
                // Waits one frame so the animators act on the new triggers before their current
                // state is read.
                yield return null;
                var Number1Animator = m_Number1List.GetNumberAnimator();
                var Efect1Animator = m_Number1List.GetEfectAnimator();
                // スキップ処理
                // Number/Efect/GetCurrentAnimatorStateInfoのlengthは再生時間
                float number1Time = Number1Animator.GetCurrentAnimatorStateInfo(0).length;
                // Restarts the current state at m_SkipWaitTIme / clip length; e.g. a 1 s skip on a
                // 4 s clip starts at normalized 0.25, and a skip of 0 plays from the beginning.
                Number1Animator.Play(Number1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number1Time);
                float efect1Time = Efect1Animator.GetCurrentAnimatorStateInfo(0).length;
                Efect1Animator.Play(Efect1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect1Time);

                // Waits only on the number animator; the effect animator is not awaited.
                yield return AnimatorUtil.CoWaitForAnimation(m_Number1List.GetNumberAnimator());
                break;
            case OpenType.COUNT2:
                m_Number2List[0].StartCoverAnim("out");
                m_Number2List[1].StartCoverAnim("out");
                m_Number2List[0].StartEfectAnim("in");
                m_Number2List[1].StartEfectAnim("in");
                yield return null;

                var Number2_1Animator = m_Number2List[0].GetNumberAnimator();
                var Number2_2Animator = m_Number2List[1].GetNumberAnimator();
                var Efect2_1Animator = m_Number2List[0].GetEfectAnimator();
                var Efect2_2Animator = m_Number2List[1].GetEfectAnimator();
                // スキップ処理
                float number2Time = Number2_1Animator.GetCurrentAnimatorStateInfo(0).length;
                // Both sliders use the first slider's clip length, so they stay in step only if
                // their clips are equally long.
                Number2_1Animator.Play(Number2_1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number2Time);
                Number2_2Animator.Play(Number2_2Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number2Time);

                float efect2Time = Efect2_1Animator.GetCurrentAnimatorStateInfo(0).length;
                Efect2_1Animator.Play(Efect2_1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect2Time);
                Efect2_2Animator.Play(Efect2_2Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect2Time);

                // Only the first slider's number animator is awaited, as the other slider is
                // assumed to finish at the same time.
                yield return AnimatorUtil.CoWaitForAnimation(m_Number2List[0].GetNumberAnimator());

                break;
            case OpenType.COUNT3:
                m_Number3List[0].StartCoverAnim("out");
                m_Number3List[1].StartCoverAnim("out");
                m_Number3List[2].StartCoverAnim("out");
                m_Number3List[0].StartEfectAnim("in");
                m_Number3List[1].StartEfectAnim("in");
                m_Number3List[2].StartEfectAnim("in");
                yield return null;

                var Number3_1Animator = m_Number3List[0].GetNumberAnimator();
                var Number3_2Animator = m_Number3List[1].GetNumberAnimator();
                var Number3_3Animator = m_Number3List[2].GetNumberAnimator();
                var Efect3_1Animator = m_Number3List[0].GetEfectAnimator();
                var Efect3_2Animator = m_Number3List[1].GetEfectAnimator();
                var Efect3_3Animator = m_Number3List[2].GetEfectAnimator();
                // スキップ処理
                float number3Time = Number3_1Animator.GetCurrentAnimatorStateInfo(0).length;
                Number3_1Animator.Play(Number3_1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number3Time);
                Number3_2Animator.Play(Number3_2Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number3Time);
                Number3_3Animator.Play(Number3_3Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / number3Time);


                float efect3Time = Efect3_1Animator.GetCurrentAnimatorStateInfo(0).length;
                Efect3_1Animator.Play(Efect3_1Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect3Time);
                Efect3_2Animator.Play(Efect3_2Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect3Time);
                Efect3_3Animator.Play(Efect3_3Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, m_SkipWaitTIme / efect3Time);

                yield return AnimatorUtil.CoWaitForAnimation(m_Number3List[0].GetNumberAnimator());
                break;
            default:
                Debug.LogError("Bingo:IrregularOpenType");
                yield break;
        }

        // Fixed hold after the reveal so the balls stay readable before the card reacts.
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// 一致した番号をカード上に表示する
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowHitNumber()
    {
        // 一致していた場合はoff_imageのディスプレイを消す
        for (int idx = 0; idx < m_OffNumberList.Count; idx++)
        {
            // Matches each cell by its off object's Number against this run's numbers and animates
            // the open object at the same index, which relies on the two lists being aligned.
            if (m_GetNumberList.Contains(m_OffNumberList[idx].Number))
            {
                m_OpenNumberList[idx].StartCoverAnim("in");
                m_OpenNumberList[idx].StartEfectAnim("in");
            }
        }

        //［演出］ビンゴカード登場SE
        OBLAZAAudio.PlaySfx("SFX_EVT_BINGO2");

        // 引いたリストを通知(保存はしない)
        m_DrewList.AddRange(m_GetNumberList);

        // By now the numbers are appended to m_DrewList, which CheckBingoLines needs; the frame
        // plus 1.2 s lets the cover animations play.
        yield return null;
        yield return new WaitForSeconds(1.2f); // アニメーション終了まで待つ

        for(int idx = 0; idx < m_OffNumberList.Count; idx++)
        {
            // Same matching as above; it turns off only the effects started for this run's hits.
            if (m_GetNumberList.Contains(m_OffNumberList[idx].Number))
            {
                m_OpenNumberList[idx].StartEfectAnim("out");
            }
        }
    }

    /// <summary>
    /// カード演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowBingoLine()
    {
        // 引いたリストからビンゴになっているかチェック
        var bingoLines = CheckBingoLines();

        // Fires one trigger per completed line, e.g. "h2"; several lines can play at once.
        foreach (var value in bingoLines)
        {
            m_BingoEffectAnim.SetTrigger(value.ToString());
        }

        // Completing several lines still gives one reward and one card advance.
        if (bingoLines.Count > 0)
        {
            yield return null;

            OBLAZAAudio.PlaySfx("SFX_EVT_BINGO3");
            // Watches the layer of the first completed line (e.g. h1 is layer 5); a normalized
            // time above 1 means one pass is done, and the sound repeats for a second pass.
            yield return new WaitUntil(() => m_BingoEffectAnim.GetCurrentAnimatorStateInfo((int)bingoLines[0]).normalizedTime > 1f);

            OBLAZAAudio.PlaySfx("SFX_EVT_BINGO3");
            yield return new WaitUntil(() => m_BingoEffectAnim.GetCurrentAnimatorStateInfo((int)bingoLines[0]).normalizedTime > 2f);

            // Disabling the Animator keeps the line effect on its current pose during the reward
            // popup.
            m_BingoEffectAnim.enabled = false;
            yield return new WaitForSeconds(0.5f);

            // Shows the reward for the current card, before the card index is advanced below.
            yield return ShowGetReward(Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold));
            yield return new WaitForSeconds(1f);
            // Grants one of the current card's reward, using the same clamped index as the popup.
            XrpcDataManager.Instance.Add(m_EventData.reward[Mathf.Clamp(m_SaveEventData.bingoCard, 0, m_ExThreshold)], 1); // アイテム付与


            // Moves to the next card; the next Init then uses layout bingoCard % 8 and may switch
            // to single draws.
            m_SaveEventData.bingoCard++; // カードを次に進める
            // Replaces the saved list with a new one, so m_DrewList still holds the old list for
            // the rest of this run.
            m_SaveEventData.numbers = new List<int>(); // 番号を初期化
        }
        else
        {
            yield return new WaitForSeconds(0.3f);

            // The no-bingo path shows the event popup and lets the shared timer run until it
            // expires or the player skips or confirms.
            UJKIO.SetBoolean(BooleanOutputType.EVPOPUP, true);
            m_timerSystem.ResumeTimer();
            // Checked once per frame; the timer is not paused again after the loop.
            while (!m_timerSystem.IsFinish)
            {
                if(m_SkipEventPopupTrigger.IsTriggered)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
                    break;
                }

                if (UJKIO.IsDecideTrigger())
                {
                    break;
                }
                yield return null;
            }
            UJKIO.SetBoolean(BooleanOutputType.EVPOPUP, false);
        }
    }

    /// <summary>
    /// ビンゴラインをチェック
    /// </summary>
    /// <returns>成立しているビンゴラインのリスト</returns>
    List<BingoLine> CheckBingoLines()
    {
        // Returns columns first, then rows, then diagonals, so bingoLines[0] in ShowBingoLine
        // follows that order.
        var bingoLines = new List<BingoLine>();

        // チェック:縦
        foreach (var (value, index) in m_VerticalLineNumber.Select((value, index) => (value, index)))
        {
            // A line is complete only when all four of its numbers are in m_DrewList, which holds
            // earlier and current draws.
            if (CheckInclude(m_DrewList, value))
            {
                BingoLine bingoLine;
                // Builds the enum name from the one-based index, e.g. the third column becomes v3.
                if (System.Enum.TryParse($"v{index + 1}", out bingoLine))
                {
                    bingoLines.Add(bingoLine);
                }
            }
        }
        // チェック:横
        foreach (var (value, index) in m_HorizontalLineNumber.Select((value, index) => (value, index)))
        {
            if (CheckInclude(m_DrewList, value))
            {
                BingoLine bingoLine;
                if (System.Enum.TryParse($"h{index + 1}", out bingoLine))
                {
                    bingoLines.Add(bingoLine);
                }
            }
        }
        // チェック:斜め
        foreach (var (value, index) in m_SlashLineNumber.Select((value, index) => (value, index)))
        {
            if (CheckInclude(m_DrewList, value))
            {
                BingoLine bingoLine;
                if (System.Enum.TryParse($"s{index + 1}", out bingoLine))
                {
                    bingoLines.Add(bingoLine);
                }
            }
        }

        // An empty list means no bingo; ShowBingoLine then takes the popup-and-timer path.
        return bingoLines;
    }


    /// <summary>
    /// 報酬取得演出
    /// </summary>
    /// <param name="rewardIdx"></param>
    /// <returns></returns>
    IEnumerator ShowGetReward(int rewardIdx)
    {
        // Plays the BINGO text to the end and then pauses briefly before the reward popup.
        m_BingoTextAnim.SetTrigger("in");
        yield return AnimatorUtil.CoWaitForAnimation(m_BingoTextAnim);

        yield return new WaitForSeconds(0.7f);
        
        string itemType = m_EventData.reward[rewardIdx];    // 報酬1つを取り出す
        // The item id comes from the reward string; the first four characters of that string
        // select the item category below.
        int itemId = BaseID.GetItemIdNo(itemType);

        var _user_data = XrpcDataManager.Instance.PossessionData;

        // === スキルLvアップ演出 ===
        if (ItemCategorySupport.ToItemCategory(itemType.Substring(0, 4)) == ItemCategory.SKILL_CARD
            && _user_data.GetSkillLevel(itemId) != 0)
        {
            // A skill card already at a nonzero level takes the level-up dialog; a level of 0
            // falls through to the generic acquisition popup.
            int currentLv = _user_data.GetSkillLevel(itemId);   // 取得前のスキルLv
            bool isSkillLevelMax = _user_data.IsSkillLevelMax(itemId);  // スキル最大Lvに到達しているか
            // At max level the dialog gets the same level as both before and after, e.g. a maxed
            // level 5 shows 5 to 5 instead of 5 to 6.
            skillAbilityLevelupDialog.PassiveOpenSkill(itemId, currentLv, (isSkillLevelMax) ? currentLv : currentLv + 1, m_EventEndTime); // ダイアログを開く

            // The shared timer runs only while the dialog waits and is paused again afterwards.
            m_timerSystem.ResumeTimer(); // タイマースタート
            yield return new ChaseGame.WaitWithCondition(m_EventEndTime, () =>
            {
                if(UJKIO.IsDecideTrigger())
                {
                    return true;
                }

                if(m_SkipEventPopupTrigger.IsTriggered)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }

                if (m_timerSystem.IsFinish)
                {
                    return true;
                }

                return skillAbilityLevelupDialog.isFinish;
            });

            // Pausing here keeps whatever time is left from counting during the following steps.
            m_timerSystem.PauseTimer(); // タイマーを停止
        }
        // === アイテム獲得演出 ===
        else
        {
            // Rebuilds the popup for one unit of the reward before opening it.
            m_itemAcquisitionPopup.Rebuild(itemType, 1, "", null);
            m_itemAcquisitionPopup.Open();

            // 有効になるまでは待機
            yield return new WaitUntil(() =>
            {
                // The timer starts only once the popup reports it has appeared, so the opening
                // animation does not use up the time limit.
                return m_itemAcquisitionPopup.IsAppeared;
            });

            // Resumes the same timer paused in Init; here the item-popup skip button applies
            // rather than the event one.
            m_timerSystem.ResumeTimer(); // タイマースタート
            yield return new ChaseGame.WaitWithCondition(m_EventEndTime, ()=>
            {
                if(m_SkipItemPopupTrigger.IsTriggered)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }

                if(UJKIO.IsDecideTrigger())
                {
                    return true;
                }

                // Besides skip and decide, the wait also ends when the shared timer finishes.
                return m_timerSystem.IsFinish;
            });
            m_timerSystem.PauseTimer(); // タイマーを停止
        }
    }

    /// <summary>
    /// チェックリストの値がすべて対象リストに含まれているかチェック
    /// </summary>
    /// <param name="target"></param>
    /// <param name="checkList"></param>
    /// <returns></returns>
    bool CheckInclude(List<int> target, List<int> checkList)
    {
        // Returns false at the first missing value and true when every value is found; an empty
        // checkList returns true.
        foreach (var value in checkList)
        {
            if (!target.Contains(value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// リスト1をリスト2と比較し、リスト2に含まれていない値を抜き出してリストにして返す
    /// </summary>
    /// <param name="list1">元となるリスト</param>
    /// <param name="list2">比較対象となるリスト</param>
    /// <returns>リスト1にはあるがリスト2には含まれていない値が入ったリスト</returns>
    List<int> GetNotMatchNum(List<int> list1, List<int> list2)
    {
        List<int> tmp = new List<int>();

        // Keeps list1's order; e.g. layout 0 with 12 and 3 drawn gives 6, 16, 4, 13 and so on.
        for (int idx = 0; idx < list1.Count; idx++)
        {
            // リストに含まれない場合はリストに追加する
            if (!list2.Contains(list1[idx]))
            {
                tmp.Add(list1[idx]);
            }
        }
        return tmp;
    }

    // 与えられた回数分の数字をランダムに指定して返す
    List<int> GetBingoNumber(int drawCount)
    {
        // Picks drawCount numbers at random without repeats from m_RemainNumberList and removes
        // them from it; it may lower m_OpenType when fewer numbers remain.
        List<int> tmp = new List<int>();
        // ビンゴの演出が現在3つまでの演出しかないのでそれ以上はコードを適応しない
        if (drawCount > 3)
        {
            // Only one to three balls can be shown, so a larger count aborts the run with an empty
            // list.
            Debug.LogError("Bingo:IrregularCount");
            m_IsNotStart = true;
            return tmp;
        }

        for (int idx = 0; idx < drawCount; idx++)
        {
            // Checked before every pick, since each earlier pick shortened the list.
            int remain = m_RemainNumberList.Count;
            if (remain <= 0)
            {
                // Running out before the first pick means the card has no numbers left, so the run
                // aborts.
                if (idx == 0)
                {
                    Debug.LogError("Bingo:NotGetNumber");
                    m_IsNotStart = true;
                    break;
                }
                else if (idx == 1)
                {
                    // Only one number could be drawn, so the display falls back to a single ball;
                    // e.g. two requested with one left gives COUNT1.
                    m_OpenType = OpenType.COUNT1;
                }
                else if (idx == 2)
                {
                    // Two numbers drawn out of three requested, so the two-ball display is used
                    // instead.
                    m_OpenType = OpenType.COUNT2;
                }
                break;
            }
            // The upper bound is exclusive, so with 5 numbers left the index is 0 to 4.
            int targetIndex = UnityEngine.Random.Range(0, remain);
            tmp.Add(m_RemainNumberList[targetIndex]); // ランダムで要素を1個取り出して格納
            m_RemainNumberList.RemoveAt(targetIndex); // 格納した値をリストから削除
        }
        return tmp;
    }
}
