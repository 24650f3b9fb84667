public static class BattleStatusViewSupport
{
    // Shows the result on the status view; a null result clears it.
    public static void Apply(BattleStatusView view, IResultPlayerInfo resultInfo)
    {
        if (view == null) return;
        view.ResultInfo = resultInfo;
        view.gameObject.SetActive(resultInfo != null);
    }
}
