/*
 * Gathers each player's record every server step, then closes the battle in two one-way steps:
 * pre-fix raises an event, and fix computes the winner, tower result, roles and match data before
 * raising its own event. The server sends records and both flags in a snapshot; a client copies
 * them and replays pre-fix and fix, so both sides reach the same fixed state.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

// Collects the players' battle records; fixing the result decides the winner by master key power.
public class ResultInfoStore : IResultInfoStore
{
    private readonly ResultInfo resultInfo = new ResultInfo();
    private readonly IGameMainDataStores stores;
    /// <summary>
    /// Each flag turns on once, so repeated snapshots or calls run each step only once.
    /// </summary>
    private bool preFixed, fixedResult;

    public int RoleChangeCount { get; set; }
    public Action<IResultInfo> OnUpdateResultInfo { get; set; }
    public Action OnPreFixResultInfo { get; set; }
    public Action<IResultInfo> OnFixResultInfo { get; set; }
    public ResultInfo ResultInfo => resultInfo;

    public ResultInfoStore(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        // One record per possible player is made up front, so entry numbers index the list
        // directly.
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++) resultInfo.Players.Add(new ResultPlayerInfo());
    }

    /// <summary>
    /// A new list, so callers can't add or remove the store's records.
    /// </summary>
    public List<IResultPlayerInfo> GetPlayerResultList() => new List<IResultPlayerInfo>(resultInfo.Players);

    public void PreFixResult()
    {
        if (preFixed) return;
        preFixed = true;
        OnPreFixResultInfo?.Invoke();
    }

    public void FixResult()
    {
        if (fixedResult) return;
        fixedResult = true;
        var keys = stores.MasterKeyStore;
        int a = keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA), b = keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB);
        resultInfo.MasterKeyList[0] = a;
        resultInfo.MasterKeyList[1] = b;
        resultInfo.IsDraw = a == b;
        // With team A at 3 and team B at 5, B wins; at 4 and 4, IsDraw is set and WinTeam still
        // falls to B.
        resultInfo.WinTeam = a > b ? GameConstants.Team.A : GameConstants.Team.B;
        resultInfo.RoleChangeCount = RoleChangeCount;
        resultInfo.TimeRemain = stores.BattleTimerStore.TimeLeft;
        // A negative entry number is clamped to slot 0.
        resultInfo.ListIndexClientPlayer = Math.Max(0, stores.BattleTeamStore.ClientPlayerEntryNumber);
        // A tower floor's result: its rules as the battle left them, co-op when the circle brought others.
        if (stores.SakasamaDataStore.IsSakasamaMode)
            resultInfo.SakasamaResult = new ResultSakasamaTower(ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SelectFloorID,
                System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, SakasamaDataStore.SlotCount), stores.SakasamaDataStore.GetRuleStatus), UnityEngine.Object.FindObjectOfType<MatchingConfig>()?.MatchCount > 0);
        // Each team's role at the end of the battle, and the match as it was made.
        resultInfo.Roles.Clear();
        // Team A's role goes first, then team B's: each from the first member found on that team,
        // or the enum default when the team has none.
        foreach (var t in new[] { BattleTeamDefs.EntryTeam.TeamA, BattleTeamDefs.EntryTeam.TeamB })
            resultInfo.Roles.Add(Array.Find(stores.BattleTeamStore.Members, m => m.Team == t)?.Role ?? default);
        // Match details are copied only when the store is the concrete MatchingStore; otherwise
        // the fields keep their previous values.
        if (stores.MatchingStore is MatchingStore match)
        {
            resultInfo.MatchingId = match.MatchId.ToString();
            resultInfo.StageId = match.StageId;
            resultInfo.HumCount = match.HumanCount;
            resultInfo.aFirstRole = match.FirstRoleA;
            resultInfo.bFirstRole = match.FirstRoleB;
        }
        OnFixResultInfo?.Invoke(resultInfo);
    }

    public void OnServerFixedUpdate()
    {
        var team = stores.BattleTeamStore;
        // Bounded by the shortest of the record list, team members and matching players, so no
        // index runs past any of them.
        for (int i = 0; i < resultInfo.Players.Count && i < team.Members.Length && i < stores.MatchingStore.Players.Length; i++)
        {
            resultInfo.Players[i].Team = (GameConstants.Team)(int)team.Members[i].Team;
            var data = stores.MatchingStore.Players[i].PlayerData;
            // A slot without player data still gets its team, but keeps its previous profile and
            // distance values.
            if (data == null) continue;
            var p = resultInfo.Players[i];
            p.Name = data.Name; p.CharacterId = data.CharaId; p.IsCom = !data.IsHuman; p.MatchingRank = data.MatchingRank;
            p.MatchingPower = data.Power; p.TitleId = data.TitleId; p.IsBurst = data.IsBurst;
            // The runner's longest time up and the distance run, as the battle measures them.
            p.MaxSurviveTime = (stores.PlayerSurviveTimeStore as PlayerSurviveTimeStore)?.MaxSurviveTime[i] ?? 0f;
            p.RunDistance = stores.BattlePlayerUnitRoot?.BattlePlayerUnit(i).RunDistance?.Distance ?? 0;
        }
    }

    public void ServerCollectWorldSnapshot(ResultNetInfo netInfo)
    {
        netInfo.IsPreFix = preFixed;
        netInfo.IsFix = fixedResult;
        // Only the slots that both sides have are copied.
        for (int i = 0; i < resultInfo.Players.Count && i < netInfo.PlayerNetInfos.Length; i++) resultInfo.Players[i].CopyTo(netInfo.PlayerNetInfos[i]);
    }

    public void ClientApply(ResultNetInfo netInfo)
    {
        for (int i = 0; i < resultInfo.Players.Count && i < netInfo.PlayerNetInfos.Length; i++) resultInfo.Players[i].CopyFrom(netInfo.PlayerNetInfos[i]);
        // Listeners see the copied stats before the flags trigger pre-fix or fix, which then run
        // with this side's own stores.
        OnUpdateResultInfo?.Invoke(resultInfo);
        if (netInfo.IsPreFix) PreFixResult();
        if (netInfo.IsFix) FixResult();
    }
}
