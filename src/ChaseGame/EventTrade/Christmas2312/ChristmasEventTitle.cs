/*
 * Plays the Christmas title shutter. For the FIRST trade type it fires its own animator's in
 * trigger and uses the base shutter close; otherwise it sets the base timing and flags itself and
 * fires a configurable close trigger on the base animator.
 */
namespace ChaseGame.EventTrade.Christmas2312
{
    using UnityEngine;

    using ResultInfo = global::IResultInfo;
    using UserCustomizeData = ChaseGame.UserData.UserCustomizeData;
    using SHOPData = ChaseGame.UserData.Event2210HaloweenData;
    using static WeddingEvent;
    using static ChaseGame.EventTrade.BingoCommonEvent;

    /// <summary>
    /// クリスマス用イベントスタート演出
    /// </summary>
    public class ChristmasEventTitle : EventShutter
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string secondAnimCloseTrigger;

        public void Close(TradeType type, float time)
        {
            if (type == TradeType.FIRST)
            {
                animator.SetTrigger("in");
                Close(time);
                return;
            }
            requireTime = time;
            startTime = Time.time;
            IsClosed = false;
            anim.SetTrigger(secondAnimCloseTrigger);
            IsOpened = false;
        }

        public virtual void CallTitleVoice()
        {
            // Virtual so a subclass can replace the title voice.
            OBLAZAAudio.PlaySysVox("W_BINGO1");
        }
    }
}
