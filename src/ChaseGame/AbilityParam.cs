/*
 * Holds one ability's master row and formats its level text, such as "Name Lv.3".
 */
using System;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    [Serializable]
    public class AbilityParam
    {
        public int abilityID;
        public string name;
        public string infoText;
        public int maxLv;
        public GameConstants.AbilityCategory category;
        public string[] lvupTitle = new string[0];

        public string GetAbilityNameWithLevel(int level) { return $"{name} Lv.{level}"; }
        /// <summary>
        /// Example: with maxLv 5, level 5 or 6 is wrapped in a rich-text color tag, and level 4 is
        /// plain.
        /// </summary>
        public string GetAbilityLevelStringWithColor(int level) { return level >= maxLv ? $"<color=#ffd700>Lv.{level}</color>" : $"Lv.{level}"; }
    }
}
