/*
 * Trade-execute button whose overrides of the base button's hooks play the Christmas sound effect
 * and shop voice.
 */
namespace ChaseGame.EventTrade.Christmas2312
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    using static WeddingEvent;

    /// <summary>
    /// クリスマスで使う「取引を実行するボタン」
    /// </summary>
    internal class ChristmasTradeExecuteButton : TradeExecuteButton
    {
        public override void CallTradeExecuteSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT3");
        }

        public override void CallTradeExecuteVoice()
        {
            OBLAZAAudio.PlaySysVox("W_SHOP2");
        }
    }
}
