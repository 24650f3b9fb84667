public class ServerSkillJudgement : ISkillJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerSkillJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void Use(int entryNumber, IChaseBattleInput input) => stores.SkillDataStore.OnServerInputUpdate(entryNumber, input);
}
