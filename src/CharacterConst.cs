public static class CharacterConst
{
    public enum SkillID
    {
        LandMine = ChaseGame.GameConstants.SkillType.Lemon_Skill_3,
    }
}
