/*
 * One character's saved customization: unlock state and fragments, level and experience, the
 * chosen skill, three ability slots, a title, dress ids for each role and chat categories keyed by
 * role and slot. GetAbilityID is 1-based, so slot 1 reads index 0, and any slot outside 1 to 3
 * gives 0.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class UserCustomizeCharaData
    {
        public int charaID;
        public bool unlock;
        public int fragment;
        public int level = 1;
        public int experiencePoint;
        public int levelBonus;
        public int skillID;
        public int[] abilityID = new int[3];
        public int shogoID;
        public string HitoHeadAccessaryId = "", HitoBodyAccessaryId = "", HitoFootAccessaryId = "", HitoOthersAccessaryId = "";
        public string OniHeadAccessaryId = "", OniBodyAccessaryId = "", OniFootAccessaryId = "", OniOthersAccessaryId = "";
        public string weaponAccessaryId = "";
        public Dictionary<string, GameConstants.ChatCategory> chatCategory = new Dictionary<string, GameConstants.ChatCategory>();

        public int GetAbilityID(int slot) => slot >= 1 && slot <= abilityID.Length ? abilityID[slot - 1] : 0;
    }
}
