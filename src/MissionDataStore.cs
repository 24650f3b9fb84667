// Counts in-battle actions that missions track.
public class MissionDataStore : IMissionDataStore
{
    public int SwitchSkillCount { get; private set; }

    public void JudgeSwitchSkill() => SwitchSkillCount++;
}
