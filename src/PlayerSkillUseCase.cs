/*
 * Looks up this entry's unique and common skill parameters from the SkillDataStore on every read.
 */
using ChaseGame;

public class PlayerSkillUseCase : IPlayerSkillUseCase
{
    private readonly int entryNumber;
    private readonly IGameMainDataStores gameMainDataStores;

    public PlayerSkillUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        this.entryNumber = entryNumber;
        gameMainDataStores = iGMDS;
    }

    public SkillDataParam UniqueSkill => gameMainDataStores.SkillDataStore.UniqueSkillParam(entryNumber);
    public SkillDataParam CommonSkill => gameMainDataStores.SkillDataStore.CommonSkillParam(entryNumber);
}
