public static class CharacterConst
{
    public enum SkillID
    {
        LandMine = ChaseGame.GameConstants.SkillType.Lemon_Skill_3,
        // The skill whose play starts Kureha's slash omen (KurehaIssenDataStore).
        KurehaIssen = 11,
        AilesMaudites = 12,
        BotanEquipGhost = 13,
        ChiamoHeavenWings = 14,
        JoukaSlash = 15,
    }
}
