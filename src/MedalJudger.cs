using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;

// The medals the client player earned in a battle. A medal's condition names a number of the
// player's result (an IResultPlayerInfo property) that must reach value; "WIN" is a won battle.
public static class MedalJudger
{
    public static List<MedalDataParam> GetResultMedalList(IResultInfo result)
    {
        var self = result.ResultPlayerInfoList[result.ListIndexClientPlayer];
        return MasterDataManager.GetInstance().MedalData.param.Where(m => Achieved(m, result, self)).ToList();
    }

    static bool Achieved(MedalDataParam medal, IResultInfo result, IResultPlayerInfo self)
    {
        if (medal.condition == "WIN") return result.GetBattleSettlement(self.Team) is BattleSettlement.WIN or BattleSettlement.WIN_ALONE;
        var number = typeof(IResultPlayerInfo).GetProperty(medal.condition ?? "");
        return number != null && Convert.ToSingle(number.GetValue(self)) >= medal.value;
    }
}
