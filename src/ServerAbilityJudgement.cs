/// <summary>
/// Allows an ability only when the ability store gives the player a level above zero at that slot
/// position.
/// </summary>
public class ServerAbilityJudgement : IAbilityJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerAbilityJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public bool IsAllowed(int entryNumber, ChaseGame.GameConstants.AbilitySetPosition position) => stores.AbilityDataStore.GetAbilityLevel(entryNumber, position) > 0;
}
