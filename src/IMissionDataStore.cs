/// <summary>
/// Mission store with a single skill-switch judgement call.
/// </summary>
public interface IMissionDataStore
{
    void JudgeSwitchSkill();
}
