/*
 * Serializable skill row with helpers for level effects and level labels.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class SkillDataParam
    {
        public int skillID;
        public string name;
        public string infoText;
        public int maxLv;
        public int exclusive;
        public string[] lvupTitle = new string[0];
        public float[] effectLevel2 = new float[0];

        /// <summary>
        /// Clamps level into 1..Length and then shifts it to a zero-based index. With three values,
        /// level 0 reads index 0, level 2 reads 1 and level 9 reads 2. An empty array makes
        /// Math.Clamp throw ArgumentException.
        /// </summary>
        public float GetEffect2(int level) { return effectLevel2[Math.Clamp(level, 1, effectLevel2.Length) - 1]; }
        public string GetSkillNameWithLevel(int level) { return $"{name} Lv.{level}"; }
        /// <summary>
        /// Levels at or above maxLv are wrapped in a color tag.
        /// </summary>
        public string GetSkillLevelStringWithColor(int level) { return level >= maxLv ? $"<color=#ffd700>Lv.{level}</color>" : $"Lv.{level}"; }
    }
}
