/*
 * Drives the game rules around a shared IGameMainDataStores and moves its state into and out of
 * NetworkingGameMasterWorldSnapshot objects. ActionStart stores the data stores and subscribes to
 * their OnSetup event. When that event fires on a server, the server-side rule judgements are
 * installed, and in every case the setup flag is raised; until then the fixed-update and snapshot
 * methods return at once. On the server, each fixed step ticks the stores and turns attack results
 * into downs. ServerCollectWorldSnapshot then fills a snapshot and ServerCollectedWorldSnapshot
 * follows it up, while clients copy the same fields back through OnClientApplyWorldSnapshot.
 * Dispose removes the subscription.
 */
using System;
using UnityEngine;

public class NetworkingGameMasterEntity : IDisposable
{
    /// <summary>
    /// Raised by onGameMainDataStoreSetup and never lowered in this class; it gates every update
    /// and snapshot method.
    /// </summary>
    public bool IsGameMainDataStoreSetup { get; private set; }
    public IGameMainDataStores GameMainDataStore { get; private set; } = null;
    public int RoleChangeCount { get; set; } = 0;

    public void Dispose()
    {
        // Dispose expects ActionStart to have run; it removes the handler before dropping the
        // reference, so the store stops calling into this object.
        GameMainDataStore.OnSetup -= onGameMainDataStoreSetup;
        GameMainDataStore = null;
    }

    public void ActionStart(IGameMainDataStores iGMDS)
    {
        GameMainDataStore = iGMDS;
        // Because the handler is subscribed here, setup work runs when the store raises OnSetup,
        // not during this call.
        GameMainDataStore.OnSetup += onGameMainDataStoreSetup;
    }

    public void ServerCreateComPlayer(int entryNumber)
    {
    }
    public void ChangeServerMode()
    {
        // If setup already happened, the handler is rerun at once so the server branch is checked
        // again under the new mode; otherwise the later OnSetup event does this work.
        GameMainDataStore.ChangeServerMode();

        if (IsGameMainDataStoreSetup)
        {
            onGameMainDataStoreSetup();
        }
    }

    void onGameMainDataStoreSetup()
    {
        Debug.Log($"{GetType()} onGameMainDataStoreSetup enter");
        // Only a server replaces the judgements. PhaseStore.ServerSetup runs first, then each
        // judgement is built over the same store, and ChangedToServer is raised last, after the
        // full set is in place. DashGauge, ClientDanger and SpeedrateMultiplayUpJudgement are used
        // elsewhere in this class but are not assigned here.
        if (GameMainDataStore.IsServer)
        {
            GameMainDataStore.PhaseStore.ServerSetup();
            GameMainDataStore.RuleJudgements.Phase = new ServerPhaseJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.Attack = new ServerAttackJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.Stun = new ServerStunJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.Respawn = new ServerRespawnJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.Role = new ServerRoleJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.ChargePoint = new ServerChargePointJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.CheckPoint = new ServerCheckPointJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.Shutter = new ServerShutterJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.SkillJudgement = new ServerSkillJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.AbilityJudgement = new ServerAbilityJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.PlayerKeyPowerRuleJudgement = new ServerPlayerKeyPowerRuleJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.EscapeJudgement = new ServerEscapeJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.ItemJudgement = new ServerItemJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.BreakableObject = new ServerBreakableObjectJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.AssistKillJudgement = new ServerAssistKillJudgement(GameMainDataStore);
            GameMainDataStore.RuleJudgements.ChangedToServer?.Invoke();
        }
        // Set on both branches, so clients also start applying snapshots once setup has run.
        IsGameMainDataStoreSetup = true;
        Debug.Log($"{GetType()} onGameMainDataStoreSetup leave");
    }

    public void OnServerFixedUpdate()
    {
        // The stores tick in this fixed order on each step, before the attack results below are
        // read.
        if (!IsGameMainDataStoreSetup) return;
        GameMainDataStore.SyncStageObjectAnimatorDataStore.OnServerFixedUpdate();
        GameMainDataStore.StageEffectAreaDataStore.FixedUpdateOnServer();
        GameMainDataStore.AbilityDataStore.OnServerFixedUpdate();
        GameMainDataStore.ItemDataStore.OnServerFixedUpdate();
        GameMainDataStore.RuleJudgements.DashGauge.OnServerFixedUpdate();
        GameMainDataStore.RuleJudgements.AssistKillJudgement.OnServerFixiedUpdate();
        GameMainDataStore.BattleTimerStore.OnServerFixedUpdate();
        GameMainDataStore.BigJumpPointStore.OnServerFixedUpdate();
        GameMainDataStore.WarpPointMlapiStore.OnServerFixedUpdate();
        GameMainDataStore.InvincibleTimeStore.OnServerFixedUpdate();
        GameMainDataStore.SkillDataStore.OnServerFixedUpdate();
        GameMainDataStore.ChainScoreStore.OnServerFixedUpdate();
        GameMainDataStore.PlayerSurviveTimeStore.OnServerFixedUpdate();
        GameMainDataStore.ResultInfoStore.OnServerFixedUpdate();

        // A single direct hit is credited to LastKiller.
        var aLP = GameMainDataStore.RuleJudgements.Attack.LastTarget;

        if (aLP != null)
        {
            DownPlayerByAttack(aLP, GameMainDataStore.RuleJudgements.Attack.LastKiller.EntryNumber);
        }
        // Every target of a skill hit is credited to SkillKiller; the list is read as the attack
        // judgement left it and is not cleared here.
        var aTL = GameMainDataStore.RuleJudgements.Attack.TargetList;
        if (aTL.Count > 0)
        {
            foreach (var target in aTL)
            {
                DownPlayerByAttack(target, GameMainDataStore.RuleJudgements.Attack.SkillKiller.EntryNumber);
            }
        }
    }

    public void DownPlayerByAttack(IBattlePlayerUnit iBPU, int killerEntryNum)
    {
        // バトル終了後は落とされない 
        if (GameMainDataStore.RuleJudgements.Phase.IsOverBattle)
        {
            return;
        }
        // The method stops if the team store already marks the player as down, so the steps below
        // run only for a player who is up.
        if (GameMainDataStore.BattleTeamStore.Member(iBPU.EntryNumber).IsDown)
        {
            return;
        }
        // Metamorph key power is ended before the down is requested.
        if (iBPU.Player.IsMetamorphKeyPower)
        {
            iBPU.Player.MetamorphKeyPower(false, true);
        }
        iBPU.Player.RequestDown();
        // After the down request, any pending key power for the victim is cancelled, and then the
        // respawn judgement receives the killer's entry number followed by the victim's.
        GameMainDataStore.RuleJudgements.PlayerKeyPowerRuleJudgement.TryCancel(iBPU.EntryNumber);
        GameMainDataStore.RuleJudgements.Respawn.Entry(killerEntryNum, iBPU.EntryNumber);
    }

    public void OnCommonFixedUpdate()
    {
        if (!IsGameMainDataStoreSetup) return;
        // On each step, passes the dash gauge and the team store to the speed-rate judgement.
        GameMainDataStore.RuleJudgements.SpeedrateMultiplayUpJudgement.OnFixedUpdate(GameMainDataStore.RuleJudgements.DashGauge, GameMainDataStore.BattleTeamStore);
    }


    public void ServerCollectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        if (!IsGameMainDataStoreSetup) return;
        // Phase and PhaseHash are written only when the phase differs, and then both are written
        // together and the change is logged; when the phase is unchanged, the hash already in the
        // snapshot is left as it was.
        if (ws.Phase != GameMainDataStore.PhaseStore.Phase)
        {
            Debug.Log($"{GetType()} phase {ws.Phase}->{GameMainDataStore.PhaseStore.Phase} {ws.PhaseHash:X}->{GameMainDataStore.PhaseStore.PhaseHash:X}");
            ws.Phase = GameMainDataStore.PhaseStore.Phase;
            ws.PhaseHash = GameMainDataStore.PhaseStore.PhaseHash;
        }
        GameMainDataStore.EscapeButtonStore.ServerCollectWorldSnapshot(ws.Escape);
        ws.DownRemain = GameMainDataStore.BattleTeamStore.DownRemain;
        ws.SecondAttackTeam = GameMainDataStore.BattleTeamStore.SecondAttackTeam;
        ws.TimeRemain = GameMainDataStore.BattleTimerStore.ServerCollectWorldSnapshot();
        GameMainDataStore.ResultInfoStore.ServerCollectWorldSnapshot(ws.ResultNetInfo);
        // Player slot i is read as entry number i from every store below.
        for (int i = 0; i < ws.Players.Length; ++i)
        {
            NetworkingGameMasterWorldSnapshotPlayerEntity wp = ws.Players[i];
            IBattleTeamMember bteam = GameMainDataStore.BattleTeamStore.Member(i);
            wp.Team = bteam.Team;
            wp.Role = bteam.Role;
            wp.IsDashActivate = GameMainDataStore.RuleJudgements.DashGauge.IsActivating(i);
            wp.DashGaugeRate = GameMainDataStore.RuleJudgements.DashGauge.GaugeRate(i);
            wp.Downed = bteam.IsDown;
            wp.KillerEntryNumber = bteam.KillerEntryNumber;
            wp.Invincible = GameMainDataStore.InvincibleTimeStore.ServerGetEnabled(i);
            wp.KeyPower = GameMainDataStore.PlayerKeyPowerStore.ServerGetKeyPower(i);
            wp.EnableCharge = GameMainDataStore.PlayerKeyPowerStore.EnableCharge(i);
            wp.IsCharging = GameMainDataStore.PlayerKeyPowerStore.IsCharging(i);
            wp.KeyPowerGetTrigger = GameMainDataStore.PlayerKeyPowerStore.IsGetTrigger(i);
            GameMainDataStore.ChatStore.ServerCollectWorldSnapshot(i, wp.ChatPlayer);
            GameMainDataStore.SkillDataStore.ServerActiveSkills(i, wp.SkillSyncActives);
            GameMainDataStore.SkillDataStore.ServerCollectSkillSyncParameters(i, wp.SkillSyncParameters);
        }
        var cps = ws.CheckPointState;
        // The loop bounds come from the stores, so each snapshot array must have at least as many
        // slots as the store it mirrors; the same holds for the jump-point and warp-point loops
        // below.
        for (int i = 0; i < GameMainDataStore.CheckPointStore.CheckPoints.Length; ++i)
        {
            var cp = GameMainDataStore.CheckPointStore.CheckPoints[i];
            cps.Checkes[i] = cp.Checked;
            cps.EntryNumbers[i] = cp.CheckerEntryNumber;
        }
        for (int i = 0; i < GameMainDataStore.BigJumpPointStore.BigJumpPoints.Length; ++i)
        {
            ws.BigJumpPointStates.CanUse(i, GameMainDataStore.BigJumpPointStore.BigJumpPoints[i].MlapiCanUse());
        }
        for (int i = 0; i < GameMainDataStore.WarpPointMlapiStore.WarpPointParents.Length; ++i)
        {
            // Stay and SuccessCount are passed by ref, so the store writes them straight into this
            // warp entry of the snapshot; ws.Players is passed in as well.
            GameMainDataStore.WarpPointMlapiStore.ServerCollectWorldSnapshot(
                i, ws.WarpPointStates[i].Locks, ws.Players, ref ws.WarpPointStates[i].Stay,
                ref ws.WarpPointStates[i].SuccessCount);
        }

        GameMainDataStore.ShutterStore.ServerCollectWorldSnapshot(ws.ShutterState.States, ws.ShutterState.HitCounts);

        GameMainDataStore.ChainScoreStore.ServerGetCount(out var chainCountTeamA, out var chainCountTeamB);
        ws.ChainCount.SetCount(chainCountTeamA, chainCountTeamB);

        // Each team's power is stored at the index given by that team's enum value.
        ws.MasterKey.TeamPowers[(int)BattleTeamDefs.EntryTeam.TeamA] = GameMainDataStore.MasterKeyStore.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
        ws.MasterKey.TeamPowers[(int)BattleTeamDefs.EntryTeam.TeamB] = GameMainDataStore.MasterKeyStore.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamB);

        GameMainDataStore.ChargePointStore.ServerCollectWorldSnapshot(ws.ChargePoint.Chargings);

        GameMainDataStore.ItemDataStore.ServerCollectWorldSnapshot(ws.Item.isOpenBoxes, ws.Item.itemIds, ws.Item.isPlayerUseItems, ws.Item.isItemEffectActive, ws.Item.playerPossessItemIds);

        GameMainDataStore.AbilityDataStore.ServerCollectWorldSnapshot(
            ws.AbilityEffect.abilityEffectives,
            ws.AbilityEffect.uniqueAbilityPointRates,
            ws.AbilityEffect.relativeAbilityEffectives
        );

        GameMainDataStore.SyncStageObjectAnimatorDataStore.ServerCollectWorldSnapShot(
            ref ws.SyncObject.syncSwitchUpdateTargetIndex,
            ref ws.SyncObject.syncTargetAnimatorIndex,
            ref ws.SyncObject.syncObjectStartTime,
            ref ws.SyncObject.syncObjectTime,
            ref ws.SyncObject.animationHash
        );

        GameMainDataStore.StageEffectAreaDataStore.ServerCollectWorldSnapshot(ws.EnteredAreaState.enteredAreas);

        // Three Sakasama slots are written here, matching the three that
        // OnClientApplyWorldSnapshot reads back.
        for (int i = 0; i < 3; ++i)
        {
            ws.SakasamaStatus.SetStatus(i, GameMainDataStore.SakasamaDataStore.ServerCollectWorldSnapShot(i));
        }

        // The three respawn indices are written by ref directly into the snapshot.
        GameMainDataStore.RespawnPositionStore.ServerCollectWorldSnapshot(
            ref ws.RespawnPointState.patternIndex, 
            ref ws.RespawnPointState.chaserIndex, 
            ref ws.RespawnPointState.getterIndex
        );
    }

    /// <summary>
    /// Runs after collection on the same snapshot: first the checkpoint follow-up, then
    /// ClientDanger once per player position and once overall, then the warp points with the
    /// collected Stay and SuccessCount passed by value.
    /// </summary>
    public void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        if (!IsGameMainDataStoreSetup) return;
        GameMainDataStore.CheckPointStore.ServerCollectedUpdate();
        for (int i = 0; i < ws.Players.Length; ++i)
        {
            var wp = ws.Players[i];
            // Positions come from the snapshot; ServerCollectWorldSnapshot does not write them.
            GameMainDataStore.RuleJudgements.ClientDanger.ServerCollectedUpdate(i, wp.Position);
        }
        GameMainDataStore.RuleJudgements.ClientDanger.ServerCollectedUpdate();
        for (int i = 0; i < GameMainDataStore.WarpPointMlapiStore.WarpPointParents.Length; ++i)
        {
            GameMainDataStore.WarpPointMlapiStore.ServerCollectedWorldSnapshot(
                i, ws.WarpPointStates[i].Locks, ws.Players, ws.WarpPointStates[i].Stay,
                ws.WarpPointStates[i].SuccessCount);
        }
    }
    /// <summary>
    /// Clients apply the fields in roughly the order the server collects them, each into the
    /// matching store; the whole call is skipped until setup has run.
    /// </summary>
    public void OnClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        if (!IsGameMainDataStoreSetup) return;
        // Phase and hash are applied together on every call, even when they have not changed.
        GameMainDataStore.PhaseStore.ClientApply(ws.Phase, ws.PhaseHash);
        GameMainDataStore.EscapeButtonStore.ClientApply(ws.Escape);
        GameMainDataStore.BattleTeamStore.ClientApply(ws.DownRemain, ws.SecondAttackTeam);
        GameMainDataStore.BattleTimerStore.ClientApply(ws.TimeRemain);
        GameMainDataStore.ResultInfoStore.ClientApply(ws.ResultNetInfo);
        for (int i = 0; i < ws.Players.Length; ++i)
        {
            var wp = ws.Players[i];

            GameMainDataStore.BattleTeamStore.ClientApply(i, wp.Team, wp.Role, wp.Downed, wp.KillerEntryNumber);
            GameMainDataStore.PlayerKeyPowerStore.ClientSetKeyPower(
                i, wp.KeyPower, wp.EnableCharge, wp.IsCharging, wp.KeyPowerGetTrigger);
            GameMainDataStore.InvincibleTimeStore.ClientApply(i, wp.Invincible);
            GameMainDataStore.RuleJudgements.DashGauge.ClientApply(i, wp.IsDashActivate, wp.DashGaugeRate);
            GameMainDataStore.RuleJudgements.ClientDanger.ClientApply(i, wp.Position);
            GameMainDataStore.ChatStore.ClientApply(i, wp.ChatPlayer);
            GameMainDataStore.SkillDataStore.ClientApplyActiveSkills(i, wp.SkillSyncActives);
            GameMainDataStore.SkillDataStore.ClinetApplySkillSyncParameters(i, wp.SkillSyncParameters);
        }
        // The per-player danger positions are applied first, and then this parameterless call runs
        // once; CheckPointStore follows the same pattern below.
        GameMainDataStore.RuleJudgements.ClientDanger.ClientApply();
        var cps = ws.CheckPointState;
        for (int i = 0; i < GameMainDataStore.CheckPointStore.CheckPoints.Length; ++i)
        {
            var cp = GameMainDataStore.CheckPointStore.CheckPoints[i];
            GameMainDataStore.CheckPointStore.ClientApply(i, cps.Checkes[i], cps.EntryNumbers[i]);
        }
        GameMainDataStore.CheckPointStore.ClientApply();
        for (int i = 0; i < GameMainDataStore.BigJumpPointStore.BigJumpPoints.Length; ++i)
        {
            GameMainDataStore.BigJumpPointStore.ClientApply(i, ws.BigJumpPointStates.CanUse(i));
        }
        for(int i = 0; i < GameMainDataStore.WarpPointMlapiStore.WarpPointParents.Length;i++)
        {
            GameMainDataStore.WarpPointMlapiStore.ClientApply(
                i, ws.WarpPointStates[i].Locks, ws.Players, ws.WarpPointStates[i].Stay,
                ws.WarpPointStates[i].SuccessCount);
        }
        GameMainDataStore.ShutterStore.ClientApply(ws.ShutterState.States, ws.ShutterState.HitCounts);
        // Chain counts are read per team and passed as TeamA and then TeamB, the same order in
        // which ServerGetCount returned them.
        var cCTeamA = ws.ChainCount.GetCount(BattleTeamDefs.EntryTeam.TeamA);
        var cCTeamB = ws.ChainCount.GetCount(BattleTeamDefs.EntryTeam.TeamB);
        GameMainDataStore.ChainScoreStore.ClientApply(cCTeamA, cCTeamB);

        GameMainDataStore.MasterKeyStore.ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamA, ws.MasterKey.TeamPowers[(int)BattleTeamDefs.EntryTeam.TeamA]);
        GameMainDataStore.MasterKeyStore.ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamB, ws.MasterKey.TeamPowers[(int)BattleTeamDefs.EntryTeam.TeamB]);
        GameMainDataStore.ChargePointStore.ClientApplyWorldSnapshot(ws.ChargePoint.Chargings);
        GameMainDataStore.ItemDataStore.ClientApplyWorldSnapShot(ws.Item.isOpenBoxes, ws.Item.itemIds, ws.Item.isPlayerUseItems, ws.Item.isItemEffectActive, ws.Item.playerPossessItemIds);

        GameMainDataStore.AbilityDataStore.ClientApplyWorldSnapShot(
            ws.AbilityEffect.abilityEffectives,
            ws.AbilityEffect.uniqueAbilityPointRates,
            ws.AbilityEffect.relativeAbilityEffectives
        );

        GameMainDataStore.SyncStageObjectAnimatorDataStore.ClientApplyWorldSnapShot(
            ws.SyncObject.syncSwitchUpdateTargetIndex,
            ws.SyncObject.syncTargetAnimatorIndex,
            ws.SyncObject.syncObjectStartTime,
            ws.SyncObject.syncObjectTime,
            ws.SyncObject.animationHash
        );
        GameMainDataStore.StageEffectAreaDataStore.ClientApplyWorldSnapShot(ws.EnteredAreaState.enteredAreas);

        // Reads the same three Sakasama slots that the server writes.
        for (int i = 0; i < 3; ++i)
        {
            GameMainDataStore.SakasamaDataStore.ClientApplyWorldSnapShot(i, ws.SakasamaStatus.GetStatus(i));
        }
        // The respawn indices are applied by value, in the same order the server collected them by
        // ref.
        GameMainDataStore.RespawnPositionStore.ClientApplyWorldSnapShot(
            ws.RespawnPointState.patternIndex, 
            ws.RespawnPointState.chaserIndex, 
            ws.RespawnPointState.getterIndex
        );
    }
}
