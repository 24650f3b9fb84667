/*
 * Patterns passed to GimmickManager.PlayGimmick. Members take implicit values from 0 in order, and
 * DefaultOff, which is 0, is GimmickManager's initial pattern.
 */
namespace ChaseGame.System
{
    public enum GimmickPattern
    {
        DefaultOff, BOOT, DemoTitle, DemoTutorialDecide, Entry, EntryTutorialDecide, INIT_MODE_SELECT,
        CustomizeSelectToUtau, CustomizeSelectToSyoko, InGameDirectional,
        LR_PrepareRideH, LR_PrepareRideO, LR_ReadyH1, LR_ReadyO1, LR_RideH, LR_RideO, LR_RideDanger, LR_RideDown,
        LR_FeverA, LR_FeverAH, LR_FeverAO,
        RESULT_WIN, RESULT_LOSE, RESULT_DRAW, UIGameOver, ContinuePattern,
        Gacha, GachaOmake, GachaNonOmake, GACHA_GET, GACHA_OMAKE_GET, GACHA_RESULT_FINISH,
    }
}
