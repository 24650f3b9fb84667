/*
 * Drives the stamp-award sequence of an event window. Init sets the starting currency, the next
 * reward threshold and its reward, and subscribes Stamp to the listener. Play then opens the
 * window, runs the stamp action, and closes on input, touch or a 20-second timeout. Each stamp
 * raised by the listener increments the currency and, once the threshold is reached, plays the
 * total-reward presentation before finishing the action. Open and close each wait for CallOpen and
 * CallClose, and Finish must be called to undo the subscription made in Init.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ChaseGame;
using ChaseGame.EventTALBETOR2023Stamp;

/// <summary>
/// TALBETOR2023イベントのスタンプ獲得演出クラス
/// </summary>
public class TALBETOR2023EventScene : MonoBehaviour
{
    [SerializeField] ChaseGame.ButtonTrigger TouchTrigger;

    private bool TimeUp = false;
    [SerializeField] private TALBETOR2023StampAction StampAction;
    [SerializeField] private EventTotalReward EventTotalReward;
    [SerializeField] private EventTimer Timer;

    private TALBETOR2023EventCurrency EventCurrency;
    [SerializeField] private TALBETOR2023EventListener EventListener;

    private string TargetReward;//毎回の報酬アイテム
    private int TargetBorder;//報酬を受け取れる配置数の次の値

    private const int WAIT_TIMER = 20;//エフェクトをタップできるようになるまでの猶予

    private ChaseGame.ItemIconPool ItemIconPool = null;
    
    public bool IsInitComplete { get; private set; } = false;

    [SerializeField] private Animator sceneAnim;

    private bool IsOpen = false;
    private bool IsClose = false;

    private bool IsDecideTrigger 
    {
        get
        {
            return UJKIO.IsDecideTrigger() ||
                TouchTrigger.IsTriggered ||
                TimeUp;
        }
    }

    [SerializeField] private TextMeshProUGUI PeriodText;

    /// <summary>
    /// Valid only after Init has created EventCurrency; before that, reading it throws
    /// NullReferenceException.
    /// </summary>
    public int StampCount
    {
        get { return EventCurrency.Count; }
    }

    #region Init
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="itemIconPool">事前に作成しておいたアイテムアイコンプール</param>
    /// <param name="reward">報酬アイテムのリスト</param>
    /// <param name="borders">報酬を受け取れる所持数のリスト</param>
    /// <param name="currency">イベント通貨が何枚が持っているかの数</param>
    /// <returns></returns>
    public IEnumerator Init(ChaseGame.ItemIconPool itemIconPool, List<string> reward, List<int> borders, int currency,string period)
    {
        ItemIconPool = itemIconPool;

        EventCurrency   = new TALBETOR2023EventCurrency(currency);

        // With no rewards, Init returns before subscribing Stamp or setting IsInitComplete, which
        // stays false.
        if (reward == null || reward.Count == 0) yield break;

        // borders must be non-empty and the starting currency below its last value, and reward
        // needs an entry at the returned index; see CheckTarget.
        int id = 0;

        (int i,int border) = CheckTarget(borders, EventCurrency.Count);

        id = i;
        TargetBorder = border;//報酬が受け取れる旨みの数
        TargetReward = reward[id]; //報酬の画像ID

        SetPeriod(period);

        StampAction.Setup(EventListener,itemIconPool, reward, EventCurrency);

        EventListener.Stamp += Stamp;

        IsInitComplete = true;

        yield return null;
    }

    #endregion

    /// <summary>
    /// 演出を開始させる
    /// </summary>
    /// <returns></returns>
    internal IEnumerator Play()
    {
        StampAction.Ready();

        yield return CoOpen();

        yield return new WaitForSeconds(0.8f);

        StampAction.StartAction();

        // The timeout starts only after the stamp action reports it is inactive.
        yield return new WaitUntil(() => !StampAction.IsActive);

        Timer.SetTimer(WAIT_TIMER);
        Timer.StartTimer(() => 
        { 
            TimeUp = true; 
        });
        TimeUp = false;

        //スキップ操作や、時間切れが来るのを待ってクローズ処理に入る
        yield return new WaitUntil(() => IsDecideTrigger);

        // The input sound plays only when the user closed the window, not on timeout.
        if(!TimeUp)
		{
            CallNextButtonSE();
        }

        yield return CoClose();
    }

    #region Finish

    /// <summary>
    /// 演出を終了するときに呼び出す。強制終了させるときもこれ
    /// </summary>
    internal void Finish()
    {
        StampAction.Finish();

        EventListener.Stamp -= Stamp;
    }

    /// <summary>
    /// スタンプを配置しなければならない数の更新と報酬の取得について
    /// </summary>
    private void Stamp()
    {
        // Each stamp adds one. With TargetBorder 6 and a count of 5, this stamp makes 6 and starts
        // the reward coroutine; below the border, the action finishes at once.
        EventCurrency.Count += 1;

        if (TargetBorder <= EventCurrency.Count)
        {
            StartCoroutine(CoWaitReward());
        }
        else
        {
            StampAction.Finish();
        }
    }

    /// <summary>
    /// 報酬獲得演出の待機処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoWaitReward()
    {
        // The reward presentation starts 1.2 seconds after the stamp, and StampAction.Finish runs
        // only after it has played.
        yield return new WaitForSeconds(1.2f);

        yield return EventTotalReward.Init(ItemIconPool, TargetReward);

        yield return EventTotalReward.Play(10.0f);

        StampAction.Finish();
    }


    /// <summary>
    /// すでに持っている通貨の数から逆算して報酬を受け取ることができる枚数数字を決める
    /// </summary>
    /// <param name="borders"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private (int,int) CheckTarget(List<int> borders, int count)
    {
        // id counts the borders the count has already reached: borders [3, 6, 9] and count 4 give
        // id 1 and border 6. A count at or above every border makes id equal borders.Count, which
        // puts borders[id] out of range.
        int id = 0;

        foreach (var border in borders)
        {
            if (count < border) break;

            id++;
        }

        int border_ = borders[id];

        return (id,border_);
    }
    #endregion

    #region open close

    /// <summary>
    /// 開ける処理。追加処理を挟みたいならIEnumeratorで実装して起動する
    /// </summary>
    /// <returns></returns>
    public IEnumerator CoOpen()
    {
        sceneAnim.SetTrigger("in");

        CallWindowOpenSE();

        // Blocks until CallOpen sets IsOpen; nothing else here sets it.
        yield return new WaitUntil(() => IsOpen);
    }

    /// <summary>
    /// 手動で開ける時に呼び出す
    /// </summary>
    public void CallOpen()
    {
        IsOpen = true;
    }

    /// <summary>
    /// 閉じる処理。追加で何かをしたいなら、IEnumeratorで実装して起動する
    /// </summary>
    /// <returns></returns>
    public IEnumerator CoClose()
    {
        sceneAnim.SetTrigger("out");

        CallWindowCloseSE();

        // Blocks until CallClose sets IsClose.
        yield return new WaitUntil(() => IsClose);
    }

    /// <summary>
    /// 手動で閉じる時に呼び出す
    /// </summary>
    public void CallClose()
    {
        IsClose = true;
    }
    #endregion

    /// <summary>
    /// 開催日時の表示
    /// 
    /// </summary>
    /// <param name="period"></param>
    private void SetPeriod(string period)
	{
        PeriodText.text = period;
	}

    #region SE

    private void CallWindowOpenSE()
    {
        UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
    }

    private void CallWindowCloseSE()
    {
        UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
    }

    private void CallNextButtonSE()
    {
        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
    }
    #endregion
}
