/// <summary>
/// Keeps the entry number and data stores given at construction as read-only properties.
/// </summary>
public class PlayerAbilityUseCase : IPlayerAbilityUseCase
{
    public int EntryNumber { get; }
    public IGameMainDataStores GameMainDataStores { get; }

    public PlayerAbilityUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        GameMainDataStores = iGMDS;
    }
}
