/*
 * Supplies the Halloween sound effect and voice line for the trade button.
 */
namespace ChaseGame.EventTrade.Halloween
{
    internal class HalloweenTradeExecuteButton : TradeExecuteButton
    {
        public override void CallTradeExecuteSE() => UJKAudio.PlaySfx("SFX_SYS_INPUT3");

        public override void CallTradeExecuteVoice() => UJKAudio.PlaySysVox("W_SHOP2");
    }
}
