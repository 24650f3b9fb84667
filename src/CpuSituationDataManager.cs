/*
 * Turns per-entry effect-area contacts and down states into Lost or Found sight states in the
 * situation store, rewriting every team member's state on each UpdateSituation. Initialize must
 * come first; before it and after OnManagerDisable, UpdateSituation does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CpuSituationDataManager
{
    private IGameMainDataStores gameMainDataStores;
    private CpuSituationDataStore store;
    private readonly bool[] inEffectArea = new bool[NetworkingModulesDataAccess.MaxEntry];

    public List<Transform> AttackPoints { get; private set; }
    public List<Transform> WaitPoints { get; private set; }

    public void Initialize(IGameMainDataStores iGMDS, CpuSituationDataStore situationStore, List<Transform> attackPoints, List<Transform> waitPoints)
    {
        gameMainDataStores = iGMDS;
        store = situationStore;
        // Missing point lists become empty ones, so after Initialize readers get a list rather
        // than null.
        AttackPoints = attackPoints ?? new List<Transform>();
        WaitPoints = waitPoints ?? new List<Transform>();
    }

    // A player hidden in an effect area is lost from sight; a downed player is lost too, everyone else is seen.
    public void UpdateSituation()
    {
        if (store == null || gameMainDataStores?.BattleTeamStore == null) return;
        var members = gameMainDataStores.BattleTeamStore.Members;
        for (int i = 0; i < members.Length && i < inEffectArea.Length; i++)
        {
            bool lost = inEffectArea[i] || members[i].IsDown;
            store.SetSightState(i, lost ? ICpuSituationData.PlayerSightState.Lost : ICpuSituationData.PlayerSightState.Found);
        }
    }

    public void onAgentTouchEffectArea(int entryNumber, ICpuSituationData.PlayerSightState state, bool enable)
    {
        // Only an enabled contact with state Lost sets the flag; leaving or any other state clears
        // it, and the store follows on the next UpdateSituation.
        inEffectArea[entryNumber] = enable && state == ICpuSituationData.PlayerSightState.Lost;
    }

    public void OnManagerDisable()
    {
        gameMainDataStores = null;
        store = null;
    }
}
