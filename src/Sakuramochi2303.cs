/*
 * Runs a result-screen trading event with two item variants, FIRST and SECOND. IsAvailableEvent
 * loads server and local save data, checks list lengths, and picks the starting variant by
 * comparing the first period's end time with the last login. It then copies that variant's lists
 * into shared fields (count, remains, price, reward, maxRemain), which the child components read.
 * Init plays the intro and wires the child components' events, StartEvent grants items and waits
 * for exit, and EndEvent writes the shared fields back to the active variant's slot.
 * IsAvailableEvent must run first, because Init and the others depend on the data and the type it
 * sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;

public class Sakuramochi2303 : ResultEventFrameWorkBase
{
    /// <summary>
    /// 右上のギミックタイトルのAnimator
    /// </summary>
    [SerializeField]
    private Animator m_TitleAnim;
    /// <summary>
    /// 左側のムービーのAnimator
    /// </summary>
    [SerializeField]
    private Animator m_EventbgAnim;
    /// <summary>
    /// タイトルロゴ部分Animator
    /// </summary>
    [SerializeField]
    private Animator m_TitleLogoAnim;
    /// <summary>
    /// 右側全体のAnimator
    /// </summary>
    [SerializeField]
    private Animator m_subMonitorAnim;
    /// <summary>
    /// 交換アイテムボタンリスト
    /// </summary>
    [SerializeField]
    private SakuramochiItemDataButtonList m_TradeItemDataButtonList;
    /// <summary>
    /// 交換ボタン
    /// </summary>
    [SerializeField]
    private TradeButton m_TradeButton;
    /// <summary>
    /// たまったどんの数表示
    /// </summary>
    [SerializeField]
    private SakuramochiCollectionItemCount m_CollectionItemCount;
    /// <summary>
    /// 3Dモデル表示
    /// </summary>
    [SerializeField]
    private Preview3DModel m_Preview3DModel;
    /// <summary>
    /// イベント開始直後のギミック
    /// </summary>
    [SerializeField]
    private SakuramochiGetInfo m_SakuramochiGetInfo;
    /// <summary>
    /// 交換機能の表示期間
    /// </summary>
    [SerializeField]
    private TradePeriod m_TradePeriod;
    /// <summary>
    /// リザルトの進行ボタン
    /// </summary>
    [SerializeField]
    private ChaseGame.ResultNextTrigger m_ResultNextTrigger;
    /// <summary>
    /// 交換アイテム入れ替えボタン
    /// </summary>
    [SerializeField]
    private SakuramochiItemChangeButton m_SakuramochiItemChangeButton;
    /// <summary>
    /// 交換アイテムのスプライトのロードをするクラス
    /// </summary>
    [SerializeField]
    private TradeSpriteManager m_TradeSpriteManager;

    /// <summary>
    /// サーバーのデータから設定するEventData
    /// </summary>
    private SystemEventData2303sakuramochi m_EventData;
    /// <summary>
    /// ローカルに保存するデータ
    /// </summary>
    private Event2303Data m_SaveEventData;
    /// <summary>
    /// メニュー表示の時の開始タイマー
    /// </summary>
    [SerializeField, Header("イベント名表示からオープンまでの間[s](画像読み込みが終っていない場合は終わるまで待機)")]
    private float m_OpenWaitTime = 2f;
    /// <summary>
    /// イベント開始後、獲得どんが表示されるまでの時間
    /// </summary>
    [SerializeField, Header("イベント名表示からオープンまでの間[s]")]
    private float m_GetSakuramochiWaitTime = 1f;
    /// <summary>
    /// 現在表示している交換アイテムの種類
    /// </summary>
    private Sakuramochi.SakuramochiType m_MochiType;

    /// <summary>
    /// イベントのID
    /// </summary>
    private string m_EventId = "2303sakuramochi";

    /// <inheritdoc />
    public override bool IsAvailableEvent()
    {
        // Both references are stored before the null checks, so Init and later methods read
        // exactly these objects.
        m_EventData = SystemDataManager.Instance.GetEventData<SystemEventData2303sakuramochi>(m_EventId);
        m_SaveEventData = XrpcDataManager.Instance.EventData.Event2303;
        if (m_EventData == null) { return false; }
        if (m_SaveEventData == null) { return false; }
        if (m_timerSystem == null) { return false; }


        // The server lists for a variant must be parallel: reward, maxRemain and price need equal
        // counts, for example three of each, because they are read by the same index.
        if (m_EventData.first_reward.Count != m_EventData.first_maxRemain.Count || m_EventData.first_reward.Count != m_EventData.first_price.Count)
        {
            Debug.LogError("Sakuramochi2303.IsAvailableEvent:Miss severdata first_count");
            return false;
        }
            
        if (m_EventData.second_reward.Count != m_EventData.second_maxRemain.Count || m_EventData.second_reward.Count != m_EventData.second_price.Count)
        {
            Debug.LogError("Sakuramochi2303.IsAvailableEvent:Miss severdata second_count");
            return false;
        }

        //なんかよくnullで困るから空で来たらデータ置いとく
        if (m_SaveEventData.second_remains.Count == 0)
        {
            m_SaveEventData.second_remains = m_EventData.second_maxRemain;
        }
        if (m_SaveEventData.first_remains.Count == 0)
        {
            m_SaveEventData.first_remains = m_EventData.first_maxRemain;
        }

        //開発は別やから、1-2のをいれたままだとおかしなるもうやだ
        if (Debug.isDebugBuild)
        {
            if (m_EventData.first_reward.Count != m_SaveEventData.first_remains.Count)
            {
                m_SaveEventData.first_remains = m_EventData.first_maxRemain;
            }
            if (m_EventData.second_reward.Count != m_SaveEventData.second_remains.Count)
            {
                m_SaveEventData.second_remains = m_EventData.second_maxRemain;
            }
        }

        // If the last login is at or after first_endtime, SECOND is active; otherwise FIRST is. A
        // login exactly at the end time selects SECOND because the comparison is <=.
        if (System.DateTimeOffset.Parse(m_EventData.first_endtime) <= XrpcDataManager.Instance.UserPlay.GetLastLoginDate())
        {
            // The unprefixed fields are the working set that child components read; the first_ and
            // second_ fields hold each variant's stored state.
            m_SaveEventData.count = m_SaveEventData.second_count;
            m_SaveEventData.remains = m_SaveEventData.second_remains;
            m_EventData.price = m_EventData.second_price;
            m_EventData.reward = m_EventData.second_reward;
            m_EventData.maxRemain = m_EventData.second_maxRemain;

            m_MochiType = Sakuramochi.SakuramochiType.SECOND;
        }
        else
        {
            m_SaveEventData.count = m_SaveEventData.first_count;
            m_SaveEventData.remains = m_SaveEventData.first_remains;
            m_EventData.price = m_EventData.first_price;
            m_EventData.reward = m_EventData.first_reward;
            m_EventData.maxRemain = m_EventData.first_maxRemain;

            m_MochiType = Sakuramochi.SakuramochiType.FIRST;
        }
        if (m_MochiType == Sakuramochi.SakuramochiType.NONE) { return false; }

        // This check repeats the earlier one and also includes the save remains, now that empty
        // lists have been filled.
        if (m_EventData.first_reward.Count != m_EventData.first_maxRemain.Count|| m_EventData.first_reward.Count != m_EventData.first_price.Count || m_EventData.first_reward.Count != m_SaveEventData.first_remains.Count)
        {
            Debug.LogError("Sakuramochi2303.IsAvailableEvent:Miss match first_count");
            return false;
        }

        if (m_EventData.second_reward.Count != m_EventData.second_maxRemain.Count || m_EventData.second_reward.Count != m_EventData.second_price.Count || m_EventData.second_reward.Count != m_SaveEventData.second_remains.Count )
        {
            Debug.LogError("Sakuramochi2303.IsAvailableEvent:Miss match second_count");
            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public override IEnumerator Init(IResultPlayerInfo playerInfo, bool isMvp)
    {
        // Reward names from both variants are loaded up front, so sprites for either list are
        // ready after a variant swap.
        var thaiSpriteNames=new List<string>();
        thaiSpriteNames.AddRange(m_EventData.first_reward);
        thaiSpriteNames.AddRange(m_EventData.second_reward);
        //プレビューのロード開始
        StartCoroutine(m_TradeSpriteManager.AllLoadSprite(thaiSpriteNames));


        // タイマー起動して停止
        m_timerSystem.StartTimer(m_EventEndTime);
        m_timerSystem.PauseTimer();
        m_TimerObject.PlayCountSfx();

        //メニューBGM演奏開始
        OBLAZAAudio.PlayMenuBgm("BGM_EVENT3");

        //演出用の黒塗りを消去
        WipeManager.Instance.WipeIn();

        // FIRST uses the "east_in" title and trigger "1"; SECOND uses "west_in" and "2". The
        // list's base-image animator uses the same "1"/"2" numbering.
        if (m_MochiType == Sakuramochi.SakuramochiType.FIRST)
        {
            m_TitleAnim.SetTrigger("east_in");
            m_EventbgAnim.SetTrigger("1");
            m_TitleLogoAnim.SetTrigger("1");
        }
        else
        {
            m_TitleAnim.SetTrigger("west_in");
            m_EventbgAnim.SetTrigger("2");
            m_TitleLogoAnim.SetTrigger("2");
        }

        // Waits for the title intro before showing the background.
        yield return AnimatorUtil.CoWaitForAnimation(m_TitleAnim);
        // 背景を表示させる
        m_OpenAnim.SetTrigger("in");
        //ロゴアニメーション開始、遅延演出がイベント側に有るため背景を有効化した直後にアニメーション開始
        m_subMonitorAnim.SetTrigger("show_logo");

        // Waits on the title animator again after the background and logo triggers are set.
        yield return AnimatorUtil.CoWaitForAnimation(m_TitleAnim);

        // The pause is at least m_OpenWaitTime. If sprites are still loading after it, the next
        // line extends the wait.
        yield return new WaitForSeconds(m_OpenWaitTime);

        yield return new WaitUntil(() => { return m_TradeSpriteManager.IsLoaded; });

        // This Init adds the granted items to the save count. It runs before the count display's
        // Init below, so the displayed number already includes the grant.
        m_SakuramochiGetInfo.Init(m_SaveEventData, m_MochiType);
        yield return m_Preview3DModel.Init(1, ChaseGame.CharaEquipRole.ETC);

        m_TradePeriod.Init(TimeConterter.ToFormatOneMinAgo(TimeConterter.ToLocalizedDateTime(m_EventData.stoptime), "M/d H:mm"));

        // Picking an item button updates the 3D preview, the trade button and the selection
        // highlight. These handlers are attached before the list's Init.
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction += m_Preview3DModel.Change3dModel;
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction += m_TradeButton.ChangeTradeButton;
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction += m_TradeItemDataButtonList.SelectTradeItemDataButton;
        m_TradeItemDataButtonList.Init(m_EventData, m_SaveEventData, m_MochiType);

        // After a trade, the count text, the item's remaining stock and the trade button are
        // refreshed, in that order of subscription.
        m_TradeButton.m_TradedAciton += m_CollectionItemCount.ReloadCountAction;
        m_TradeButton.m_TradedAciton += m_TradeItemDataButtonList.DecreaseItemRemain;
        m_TradeButton.m_TradedAciton += m_TradeButton.ChangeTradeButton;
        m_TradeButton.Init(m_SaveEventData);

        m_CollectionItemCount.Init(m_SaveEventData, m_MochiType);

        // Delegates run in subscription order, so the variant swap rebuilds the list before
        // DisSelectItem runs.
        m_SakuramochiItemChangeButton.m_ItemChangeButtonAction += ChangeSakuramochiItem;
        m_SakuramochiItemChangeButton.m_ItemChangeButtonAction += m_TradeItemDataButtonList.DisSelectItem;
        m_SakuramochiItemChangeButton.Init(m_MochiType);

        // Closes the title and wipe, then waits 1.2 seconds for them to play out before Init
        // returns.
        m_TitleAnim.SetTrigger("out");
        WipeManager.Instance.WipeOut();

        yield return new WaitForSeconds(1.2f);
    }
    /// <summary>
    /// Plays the item-grant animation and resumes the timer, then enables exiting and waits for a
    /// decide input, the next trigger, or timer expiry.
    /// </summary>
    public override IEnumerator StartEvent()
    {
        // 獲得アイテム表示までの時間
        yield return new WaitForSeconds(m_GetSakuramochiWaitTime);
        yield return m_SakuramochiGetInfo.StartAnim();

        //ゲーム開始待ち
        m_timerSystem.ResumeTimer();
        UJKIO.SetBoolean(BooleanOutputType.ResultEventCanExit, true);

        // タイマー終了もしくはボタンが押されるまで待つ
        yield return new WaitUntil(() => {
            //ボタンかトリガーが押されたら終わる
            if (UJKIO.IsDecideTrigger() || m_ResultNextTrigger.IsTriggerNext)
            {
                return true;
            }

            // Only in debug builds, the A key adds 100 to the count and redraws the display.
            if (Input.GetKeyDown(KeyCode.A) && Debug.isDebugBuild)
            {
                m_SaveEventData.count += 100;
                m_CollectionItemCount.Init(m_SaveEventData, m_MochiType);
            }

            // With no input, the wait ends only when the timer finishes.
            return m_timerSystem.IsFinish;
        });

        // Disables every trading control before the exit sequence, so no trade can land after the
        // event ends.
        m_TradeButton.StopTradeInteract();
        m_TradeItemDataButtonList.StopButtonsInteract();
        m_SakuramochiItemChangeButton.StopButtonInteract();

        OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");

        //終了シーケンスが始まったので、以後の離脱はスキップ可能にする
        UJKIO.SetBoolean(BooleanOutputType.ResultEventCanExit, false);

        yield return new WaitForSeconds(0.3f);

        //メニューBGM演奏終了
        OBLAZAAudio.StopBgm("BGM_EVENT3", 1.0f);
    }

    /// <inheritdoc />
    public override void EndEvent()
    {
        // Detaches handlers that Init attached to the child components' events.
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction -= m_Preview3DModel.Change3dModel;
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction -= m_TradeButton.ChangeTradeButton;
        m_TradeItemDataButtonList.m_TradeItemDataButtonAction -= m_TradeItemDataButtonList.SelectTradeItemDataButton;
        m_TradeButton.m_TradedAciton -= m_CollectionItemCount.ReloadCountAction;
        m_TradeButton.m_TradedAciton -= m_TradeItemDataButtonList.DecreaseItemRemain;

        m_SakuramochiItemChangeButton.m_ItemChangeButtonAction -= ChangeSakuramochiItem;
        m_SakuramochiItemChangeButton.m_ItemChangeButtonAction -= m_TradeItemDataButtonList.DisSelectItem;

        // m_MochiType may have changed through ChangeSakuramochiItem, so the working count and
        // remains go to whichever variant is active now. For example, if the event starts on FIRST
        // and swaps to SECOND, the swap has already saved first_, and this saves second_.
        switch (m_MochiType)
        {
            case Sakuramochi.SakuramochiType.SECOND:
                m_SaveEventData.second_count = m_SaveEventData.count;
                m_SaveEventData.second_remains = m_SaveEventData.remains;
                m_SaveEventData.dirty = true;
                break;
            case Sakuramochi.SakuramochiType.FIRST:
                m_SaveEventData.first_count = m_SaveEventData.count;
                m_SaveEventData.first_remains = m_SaveEventData.remains;
                m_SaveEventData.dirty = true;
                break;
            default:
                Debug.LogError("Sakuramochi2303.EndEvent:Unknown Type");
                break;

        }
    }

    /// <summary>
    /// 交換アイテムを変更する
    /// </summary>
    private void ChangeSakuramochiItem()
    {
        // Saves the working count and remains into the current variant's slot, loads the other
        // variant into the working fields, and flips m_MochiType.
        switch (m_MochiType)
        {
            case Sakuramochi.SakuramochiType.SECOND:
                m_SaveEventData.second_count = m_SaveEventData.count;
                m_SaveEventData.second_remains = m_SaveEventData.remains;

                m_SaveEventData.count = m_SaveEventData.first_count;
                m_SaveEventData.remains = m_SaveEventData.first_remains;
                m_EventData.price = m_EventData.first_price;
                m_EventData.reward = m_EventData.first_reward;
                m_EventData.maxRemain = m_EventData.first_maxRemain;

                m_MochiType = Sakuramochi.SakuramochiType.FIRST;
                break;
            case Sakuramochi.SakuramochiType.FIRST:
                m_SaveEventData.first_count = m_SaveEventData.count;
                m_SaveEventData.first_remains = m_SaveEventData.remains;

                m_SaveEventData.count = m_SaveEventData.second_count;
                m_SaveEventData.remains = m_SaveEventData.second_remains;
                m_EventData.price = m_EventData.second_price;
                m_EventData.reward = m_EventData.second_reward;
                m_EventData.maxRemain = m_EventData.second_maxRemain;

                m_MochiType = Sakuramochi.SakuramochiType.SECOND;
                break;
            default:
                Debug.LogError("Sakuramochi2303.ChangeSakuramochiItem:Unknown Type");
                return;
        }
        // Pushes the swapped save state to the trade button, the count display and the item list.
        // The list's Init rebuilds its item data from the new working fields.
        m_TradeButton.ResetCollectionEventData(m_SaveEventData);
        m_CollectionItemCount.Init(m_SaveEventData, m_MochiType);
        m_TradeItemDataButtonList.Init(m_EventData, m_SaveEventData, m_MochiType);
    }
}
