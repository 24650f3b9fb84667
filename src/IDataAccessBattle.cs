/*
 * Declares the disposable battle-side operations: setup, CPU control, the start demo, the
 * role-change cut scene, phase sync and advance, and game end. Several steps return Task so
 * callers can await them. OnServerRecvCmdStream is a settable handler that takes an entry number,
 * a command and a pooled network reader.
 */
using System;
using System.Threading.Tasks;
using MLAPI.Serialization.Pooled;

public interface IDataAccessBattle : IDisposable
{
    IGameMainDataStores GameMainDataStores { get; }

    void SetEventHub(NetworkingEventHub eh);
    void LoadedUI();
    void StartCpu();
    void ChangeCpu(int entryNumber);
    Task OnGameEnd(ChaseGame.GameConstants.WINTYPE wt, ChaseGame.GameConstants.SETTLETYPE st, IOutputBattle battleOutput);
    void WarpToStartPoint();
    Task BattleStartDemo(Action onHalfTime);
    Task CutSceneRoleChange();
    Task NetSync(GameMainPhaseDefine.Phase syncPhase);
    void NextPhase(GameSubPhaseController.Parameters param);

    GameMainPhaseDefine.Phase LastPhase { get; }
    Action<int, NetworkingModulesControlEvent.netCommand, PooledNetworkReader> OnServerRecvCmdStream { get; set; }
}
