public class PlayerItemUseCase : IPlayerItemUseCase
{
    public int EntryNumber { get; }
    public IGameMainDataStores GameMainDataStores { get; }

    public PlayerItemUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        GameMainDataStores = iGMDS;
    }
}
