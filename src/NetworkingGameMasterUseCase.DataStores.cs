// The use case follows the battle's phase changes once the data stores are set up, and hands the fixed result on to the
// game's root (OnSyncResult).
public partial class NetworkingGameMasterUseCase
{
    private void onGameMainDataStoresSetup()
    {
        _dataAccess.GameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        _dataAccess.GameMainDataStores.PhaseStore.OnChange += onChangePhase;
        _dataAccess.GameMainDataStores.ResultInfoStore.OnFixResultInfo -= onFixResultInfo;
        _dataAccess.GameMainDataStores.ResultInfoStore.OnFixResultInfo += onFixResultInfo;
    }

    private void onGameMainDataStoresDispose()
    {
        _dataAccess.GameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        _dataAccess.GameMainDataStores.ResultInfoStore.OnFixResultInfo -= onFixResultInfo;
    }

    private void onFixResultInfo(IResultInfo resultInfo) => _presenter.OnSyncResult?.Invoke(resultInfo);
}
