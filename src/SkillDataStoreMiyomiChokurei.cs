// Miyomi's skill targets the opposing team; the debug toggle makes it target the caster's own team.
public class SkillDataStoreMiyomiChokurei
{
    public bool IsTargetOwnTeam { get; private set; }

    public void DebugToggleTargetteam() => IsTargetOwnTeam = !IsTargetOwnTeam;
}
