/*
 * Holds the game-master state shared with the networking code: the networking modules and data
 * stores handed in by ActionStart, a skip-demo flag, and the phase scene that is currently loaded.
 * ActionStart must run before CanServerDebug or any method that touches the stores. Phase scenes
 * are loaded additively by name. Each load first starts unloading the previous phase scene, and
 * the load's completion callback records the new scene so that the next load or unload can find
 * it.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class GameMasterDataAccess : MonoBehaviour, IDataAccessNetworkingGameMaster
{
    [SerializeField]
    private AssetReference MatchMakeSceneAsset;
    [SerializeField]
    private AssetReference BattleSceneAsset;
    [SerializeField]
    private string MatchMakeSceneName;
    [SerializeField]
    private string BattleSceneName;
    [SerializeField]
    GameSubPhaseController FGameSubPhaseController;
    /// <summary>
    /// Exposes the controller assigned in the inspector as read-only.
    /// </summary>
    public GameSubPhaseController GameSubPhaseController  => FGameSubPhaseController;
    public IGameMainDataStores GameMainDataStores { get; private set; }
    SceneInstance currentSceneInstance;
    public System.Action<NetworkingGameMasterWorldSnapshot> ServerCollectWorldSnapshot { get; set; }
    IDataAccessNetworkingModules _netDataAccess;
    /// <summary>
    /// True when the networking modules report host, server or single play; it reads
    /// _netDataAccess, so ActionStart must have run first.
    /// </summary>
    public bool CanServerDebug => (_netDataAccess.IsHost || _netDataAccess.IsServer || _netDataAccess.IsSingle);
    bool _isSkipDemo = false;
    public bool IsSkipDemo => _isSkipDemo;
    void Awake()
    {
    }
    public void ActionStart(IDataAccessNetworkingModules iNetDA, IGameMainDataStores iGMDS)
    {
        _netDataAccess = iNetDA;
        GameMainDataStores = iGMDS;
    }
    public void ServerCreateComPlayer(int entryNumber)
    {
        // entryNumber indexes BattlePlayerUnits directly, so a value outside the array throws.
        GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber].IsCpu = true;
    }
    public void ChangeSingleMode()
    {
        // Returns quietly when any store used below is missing, and then no unit is changed.
        if (GameMainDataStores == null ||
            GameMainDataStores.BattlePlayerUnitRoot == null ||
            GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits == null ||
            GameMainDataStores.BattleTeamStore == null)
        {
            return;
        }
        var players = GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var clintEntryNum = GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        // Every non-null unit except the client's own entry becomes CPU-controlled; with four
        // units and client entry 1, units 0, 2 and 3 are switched.
        for (int i = 0; i < players.Length; ++i)
        {
            if (i == clintEntryNum || players[i] == null) continue;
            players[i].IsCpu = true;
        }
    }
    public void SetSkipDemo(bool isSkipDemo)
    {
        _isSkipDemo = isSkipDemo;
    }

    public void LoadMatchMakePhaseScene()
    {
        Debug.Log($"{GetType()} LoadMatchMakePhaseScene");
        // The unload is only started here and is not awaited, so the new load begins while the old
        // scene may still be unloading.
        UnloadPhaseScene();
        SceneLoader.LoadSceneAsync(MatchMakeSceneName, LoadSceneMode.Additive).completed += _recv =>
        {
            // Only a load that has completed is recorded; until this callback runs,
            // UnloadPhaseScene sees no valid scene to unload.
            currentSceneInstance = _recv.result2;
            Debug.Log($"{GetType()} LoadMatchMakePhaseScene loaded");
        };
    }
    public void LoadEntryDemoEnterPhaseScene()
    {
        Debug.Log($"{GetType()} LoadEntryDemoEnterPhaseScene");
        UnloadPhaseScene();
        SceneLoader.LoadSceneAsync(BattleSceneName, LoadSceneMode.Additive).completed += _recv =>
        {
            currentSceneInstance = _recv.result2;
            Debug.Log($"{GetType()} LoadEntryDemoEnterPhaseScene loaded");
        };
    }
    public void UnloadPhaseScene()
    {
        // A default SceneInstance holds an invalid scene, so this branch is skipped before any
        // load and after each unload.
        if (currentSceneInstance.Scene.IsValid())
        {
            Debug.Log($"{GetType()} UnloadPhaseScene");
            var unloadingScene = currentSceneInstance.Scene;
            // Cleared as soon as the unload starts, so a newly loaded scene's record is kept.
            currentSceneInstance = default;
            SceneLoader.UnloadSceneAsync(unloadingScene).completed += _ =>
            {
                Debug.Log($"{GetType()} UnloadPhaseScene end");
            };
            return;
        }
        Debug.Log($"{GetType()} UnloadPhaseScene unvalid");
    }
}
