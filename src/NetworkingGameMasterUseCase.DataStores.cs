// The use case follows the battle's phase changes once the data stores are set up.
public partial class NetworkingGameMasterUseCase
{
    private void onGameMainDataStoresSetup()
    {
        _dataAccess.GameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        _dataAccess.GameMainDataStores.PhaseStore.OnChange += onChangePhase;
    }

    private void onGameMainDataStoresDispose()
    {
        _dataAccess.GameMainDataStores.PhaseStore.OnChange -= onChangePhase;
    }
}
