/*
 * Holds one matched player's profile, read through the nested IMatchingPlayerData. The profile
 * covers group, rank and power, character and customisation, name and title, skill and ability ids
 * with their levels, chat ids for each role, and flags. SetPlayerData replaces the whole profile
 * in one call.
 */
using ChaseGame;

public interface IMatchingPlayerDataStore
{
    /// <summary>
    /// Every member is get-only, so a profile is changed only by passing a new one to
    /// SetPlayerData.
    /// </summary>
    public interface IMatchingPlayerData
    {
        string GroupId { get; }
        GameConstants.MatchingRank MatchingRank { get; }
        int Power { get; }
        int CharaId { get; }
        string Name { get; }
        bool HideName { get; }
        bool IsHuman { get; }
        int TitleId { get; }
        CharacterModelCustomize Customize { get; }
        /// <summary>
        /// Each skill or ability id below has a matching level property.
        /// </summary>
        int USkillId { get; }
        int CSkillId { get; }
        int USkillLevel { get; }
        int CSkillLevel { get; }
        int UAbilityId { get; }
        int CAbility1Id { get; }
        int CAbility2Id { get; }
        int UAbilityLevel { get; }
        int CAbility1Level { get; }
        int CAbility2Level { get; }
        int[] ChaserChatIds { get; }
        int[] GetterChatIds { get; }
        ushort ComId { get; }
        bool IsBurst { get; }
    }

    IMatchingPlayerData PlayerData { get; }
    void SetPlayerData(IMatchingPlayerData playerData);
}
