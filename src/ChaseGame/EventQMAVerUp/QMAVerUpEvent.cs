/*
 * Runs a stamp-rally event at mode select, where the player earns one stamp per play and is shown
 * a reward on reaching a stamp border. QMAVerUpEvent checks the system and user data, loads reward
 * icons into an ItemIconPool and passes them, the borders and the saved stamp count to EventScene.
 * EventScene and StampAction share one EventCurrency. When StampAction starts, it calls the
 * EventListener, which runs EventScene.Stamp. That method raises the count, and the count's change
 * notification makes StampAction draw the new stamp. EventScene then either presents the reward or
 * ends StampAction, and QMAVerUpEvent.Finish writes the final count back to the user record.
 */
using ChaseGame.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventQMAVerUp
{
    /// <summary>
    /// マジカ・ミアター・アンスリーのスタンプラリー
    /// </summary>
    public class EventCurrency
    {
        int _Count;

        /// <summary>
        /// Caps only what CountString shows; Count itself can grow past this value.
        /// </summary>
        const int MAX_CURRENCY = 9999;

        public EventCurrency(int count)
        {
            _Count = count;
        }

        public int Count
        {
            get => _Count;
            set
            {
                // ChangeValue fires only when the value really changes, so each increment from
                // EventScene.Stamp draws exactly one stamp through StampAction.
                if (_Count != value)
                {
                    _Count = value;
                    ChangeValue.InvokeSafety(this);
                }
            }
        }

        /// <summary>
        /// For example, a count of 12345 is shown as 9999 in full-width digits.
        /// </summary>
        public string CountString => Math.Min(MAX_CURRENCY, Count).ToString().ConvertFullWidthChar();

        public Action<EventCurrency> ChangeValue { get; set; }
    }
}
namespace ChaseGame.EventQMAVerUp
{
    public class EventDebug : MonoBehaviour
    {

    }
}
namespace ChaseGame.EventQMAVerUp
{
    public class EventListener : MonoBehaviour
    {
        public Action Stamp { get; set; }
    }
}
namespace ChaseGame.EventQMAVerUp
{
    public class EventScene : MonoBehaviour
    {
        [SerializeField]
        ButtonTrigger TouchTrigger;

        bool TimeUp;

        /// <summary>
        /// 獲得演出
        /// </summary>
        [SerializeField]
        StampAction StampAction;

        [SerializeField]
        EventTotalReward EventTotalReward;

        [SerializeField]
        EventTimer Timer;

        EventCurrency EventCurrency;

        [SerializeField]
        EventListener EventListener;

        string TargetReward;

        int TargetBorder;

        const int WAIT_TIMER = 20;

        public bool IsInitComplete { get; private set; }

        /// <summary>
        /// Play's wait ends at the first of these: decide input, the touch trigger, or the timer
        /// callback setting TimeUp.
        /// </summary>
        bool IsDecideTrigger => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || TimeUp;

        public int StampCount => EventCurrency.Count;


        ItemIconPool ItemIconPool;

        [SerializeField]
        Animator sceneAnim;

        bool IsOpen;
        bool IsClose;

        [SerializeField]
        TextMeshProUGUI PeriodText;

        /// <summary>
        /// 初期化
        /// </summary>
        public IEnumerator Init(ItemIconPool itemIconPool, List<string> reward, List<int> borders, int currency, string period)
        {
            // The currency is created before the reward check, so StampCount can be read even when
            // Init stops early. In that case IsInitComplete stays false, and QMAVerUpEvent does
            // not open the event.
            ItemIconPool = itemIconPool;

            EventCurrency = new EventCurrency(currency);

            if (reward == null || reward.Count == 0)
            {
                yield break;
            }

            int targetIndex = 0;
            (targetIndex, TargetBorder) = CheckTarget(borders, EventCurrency.Count);
            TargetReward = reward[targetIndex];

            SetPeriod(period);

            StampAction.Setup(EventListener, itemIconPool, TargetReward, EventCurrency);

            // StampAction.StartAction invokes EventListener.Stamp, and this subscription routes
            // that call to this scene's Stamp.
            EventListener.Stamp += Stamp;

            IsInitComplete = true;

            yield return null;
        }

        internal IEnumerator Play()
        {
            // Stamps already earned are drawn before the window opens, so only the new stamp
            // animates after the 0.8 s pause.
            StampAction.Ready();

            yield return CoOpen();

            yield return new WaitForSeconds(0.8f);

            StampAction.StartAction();
            // IsActive turns false only when StampAction.Finish runs, either straight from Stamp
            // or after the reward presentation.
            yield return new WaitUntil(() => !StampAction.IsActive);

            Timer.SetTimer(WAIT_TIMER);
            // WAIT_TIMER is 20. When the timer expires, its callback sets TimeUp, which satisfies
            // IsDecideTrigger.
            Timer.StartTimer(() => TimeUp = true);

            // Cleared before the wait so that only this run's timer can end it.
            TimeUp = false;
            yield return new WaitUntil(() => IsDecideTrigger);
            // The button sound plays only when the player advances, not on timeout.
            if (!TimeUp)
            {
                CallNextButtonSE();
            }

            yield return CoClose();
        }

        internal void Finish()
        {
            StampAction.Finish();
            // Undoes the subscription made in Init.
            EventListener.Stamp -= Stamp;

        }

        private void Stamp()
        {
            // The increment fires ChangeValue, which makes StampAction draw the stamp at slot
            // Count - 1. With border 5, going from 4 to 5 stamps starts the reward. Going from 3
            // to 4 ends the action at once.
            EventCurrency.Count++;
            if (TargetBorder <= EventCurrency.Count)
            {
                StartCoroutine(CoWaitReward());
            }
            else
            {
                StampAction.Finish();
            }
        }

        IEnumerator CoWaitReward()
        {
            // The delay lets the stamp effect play before the reward window. The reward runs on a
            // 10-second timer (WAIT_TIMER / 2), and StampAction finishes only after it.
            yield return new WaitForSeconds(1.2f);
            yield return EventTotalReward.Init(ItemIconPool, TargetReward);
            yield return EventTotalReward.Play(WAIT_TIMER / 2);

            StampAction.Finish();
        }

        private (int index, int border) CheckTarget(List<int> borders, int count)
        {
            // Always picks the first border; an empty list throws here.
            int index = 0;
            int targetBorder = borders[index];

            return (index, targetBorder);
        }

        #region アニメーションコール
        public IEnumerator CoOpen()
        {
            sceneAnim.SetTrigger("in");
            CallWindowOpenSE();
            // The coroutine does not end until CallOpen sets IsOpen.
            yield return new WaitUntil(() => IsOpen);
        }

        public void CallOpen() => IsOpen = true;

        public IEnumerator CoClose()
        {
            sceneAnim.SetTrigger("out");
            CallWindowCloseSE();
            // The coroutine does not end until CallClose sets IsClose.
            yield return new WaitUntil(() => IsClose);
        }

        public void CallClose() => IsClose = true;
        #endregion アニメーションコール
        #region SE関連
        private void SetPeriod(string period)
        {
            PeriodText.text = period;
        }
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
        #endregion SE関連
    }
}
namespace ChaseGame.EventQMAVerUp
{
    /// <summary>
    /// マジカ・ミアター・アンスリーのスタンプラリー
    /// </summary>
    public class QMAVerUpEvent : MonoBehaviour, IEventMain
    {
        [SerializeField]
        EventScene EventScene;

        public const int STAMP_COUNT_MAX = 5;

        SystemEventData2307QMA SystemData { get; set; }

        /// <summary>
        /// Reads the shared Event2307QMA record on every access, and Finish writes into that same
        /// record.
        /// </summary>
        ChaseGame.UserData.Event2307QMAData UserData => ChaseGame.UserData.XrpcDataManager.Instance.EventData.Event2307QMA;

        ItemIconPool ItemIconPool;

        public bool IsOpen { get; private set; }

        public bool IsFirstEvent => false;

        /// <summary>
        /// The pool belongs to this object and is disposed with it.
        /// </summary>
        void OnDestroy()
        {
            /// アイコンプールが不必要になったら削除する
            if(ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        public IEnumerator Init(SystemEventDataBase systemEventData)
        {
            if(systemEventData is SystemEventData2307QMA)
            {
                // Only this data type enables the event. The last needCount entry is the final
                // border, and needCount must be non-empty or the index below throws.
                this.SystemData = systemEventData as SystemEventData2307QMA;

                //最高まで引き換えているならなにもしない
                if (this.SystemData.needCount[this.SystemData.needCount.Count - 1] <= this.UserData.stampCount)
                {
                    yield break;
                }

                ItemIconPool = new ItemIconPool();
                if (ItemIconPool == null)
                {
                    yield break;
                }

                // Icons are loaded first because StampAction.Setup rents the target reward's
                // sprite from this pool.
                yield return ItemIconPool.Reload(this.SystemData.reward);

                yield return this.EventScene.Init(ItemIconPool, this.SystemData.reward, this.SystemData.needCount, UserData.stampCount, SystemData.period_message);
                // Init stops early when the reward list is null or empty, and IsOpen then stays
                // false.
                if (!this.EventScene.IsInitComplete)
                {
                    yield break;
                }

                this.IsOpen = true;
            }
        }

        public IEnumerator Finish()
        {
            // Raises the play count, copies the scene's stamp count back and marks the record
            // dirty. Progress is the fraction of STAMP_COUNT_MAX, so 3 stamps give 0.6. The float
            // cast keeps this from being integer division, which would give 0.
            this.UserData.count++;
            this.UserData.stampCount = this.EventScene.StampCount;
            this.UserData.dirty = true;

            UserData.progress = UserData.stampCount / (float)STAMP_COUNT_MAX;

            yield return null;
        }


        public IEnumerator PlayOpening()
        {
            yield return null;
        }

        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            yield return null;
        }

        public IEnumerator PlayModeSelect()
        {
            // The whole event presentation runs at mode select; the other phases only yield once.
            yield return EventScene.Play();
        }

        public IEnumerator PlayEnding()
        {
            yield return null;
        }
    }
}
namespace ChaseGame.EventQMAVerUp
{
    /// <summary>
    /// マジカ・ミアター・アンスリーのスタンプラリー
    /// </summary>
    public class StampAction : MonoBehaviour
    {
        EventListener EventListener;

        EventCurrency Currency;

        /// <summary>
        /// スタンプ可能
        /// </summary>
        public bool IsEnable { get; private set; }

        /// <summary>
        /// アクション可能
        /// </summary>
        public bool IsActive { get; private set; }

        [SerializeField]
        Image rewardImage;

        [SerializeField]
        StampCardUI StampCard;


        internal void Setup(EventListener eventListener ,ItemIconPool iconPool, string target, EventCurrency currency)
        {
            // Keeps the listener and the currency shared with EventScene for StartAction, and
            // shows the target reward's icon.
            EventListener = eventListener;
            Currency = currency;
            rewardImage.sprite = iconPool.Rent(target);
        }

        internal void Ready()
        {
            // Redraws stamps already earned: with Count 3, these are slots 0, 1 and 2.
            for (int i = 0; i < Currency.Count; i++)
            {
                StampCard.Stamp(i);
            }
        }

        internal void StartAction()
        {
            IsActive = true;
            // The subscription comes before the listener call because EventScene.Stamp increments
            // the count synchronously. Subscribing afterwards would miss that change and draw no
            // stamp.
            Currency.ChangeValue += Stamp;
            EventListener.Stamp();
        }

        internal void Finish()
        {
            Currency.ChangeValue -= Stamp;
            IsActive = false;
        }

        private void Stamp(EventCurrency currency)
        {
            // The count has already risen, so the newest slot is Count - 1: going from 3 to 4
            // stamps slot 3.
            StampCard.Stamp(currency.Count - 1);
            CallStampSE();
        }

        #region SE

        /// <summary>
        /// スタンプ音
        /// </summary>
        private void CallStampSE()                      { UJKAudio.PlaySfx("SFX_SYS_BONUS3"); }

        #endregion
    }
}
