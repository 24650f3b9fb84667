/*
 * Looks up ability master rows by id and filters them by what the user owns and by which character
 * may set each ability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class AbilityModel : MasterModel<AbilityParam>
    {
        public AbilityParam GetAbilityData(int abilityID) { return param.Find(x => x.abilityID == abilityID); }

        // Owned abilities the character may set: its own ones plus those no character holds as its own.
        public IEnumerable<AbilityParam> WherePossession(UserPossessionData data, CharaDataParam chara)
        {
            // Ability ids listed by every character row other than chara; rows are compared by
            // reference, and an id may appear more than once.
            var others = MasterDataManager.GetInstance().CharaData.param.Where(c => c != chara).SelectMany(c => c.abilityIDs).ToList();
            // A level above 0 counts as owned; an id listed by both chara and another character
            // still passes through the first test.
            return param.Where(x => data.GetAbilityLevel(x.abilityID) > 0 && (Array.IndexOf(chara.abilityIDs, x.abilityID) >= 0 || !others.Contains(x.abilityID)));
        }

        /// <summary>
        /// Narrows the same possession set to the abilities flagged as new.
        /// </summary>
        public IEnumerable<AbilityParam> WhereNewPossession(UserPossessionData data, CharaDataParam chara) { return WherePossession(data, chara).Where(x => data.IsAbilityNew(x.abilityID)); }
    }
}
