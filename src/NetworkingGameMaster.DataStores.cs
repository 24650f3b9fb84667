using UnityEngine;

// The game master logs when the battle's data stores come and go.
public partial class NetworkingGameMaster
{
    private void onGameMainDataStoreSetup() => Debug.Log($"{GetType()} GameMainDataStores setup server:{gameMainDataStores?.IsServer}");
    private void onGameMainDataStoreDispose() => Debug.Log($"{GetType()} GameMainDataStores dispose");
}
