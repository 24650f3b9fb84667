public class ServerItemJudgement : IItemJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerItemJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void OpenBox(int entryNumber, IItemBox box) => stores.ItemDataStore.ServerOpenItemBox(entryNumber, box);
    public void UseItem(int entryNumber) => (stores.ItemDataStore as ItemDataStore)?.ServerUseItem(entryNumber);
}
