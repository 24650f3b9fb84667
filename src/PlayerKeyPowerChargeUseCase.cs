public class PlayerKeyPowerChargeUseCase : IPlayerKeyPowerChargeUseCase
{
    public int EntryNumber { get; }
    public IGameMainDataStores GameMainDataStores { get; }

    public PlayerKeyPowerChargeUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        GameMainDataStores = iGMDS;
    }
}
