/*
 * Looks up skill rows and filters them by a UserPossessionData.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    public class SkillDataModel : MasterModel<SkillDataParam>
    {
        public SkillDataParam GetSkillData(int skillID) { return param.Find(x => x.skillID == skillID); }
        /// <summary>
        /// Casts the enum to int, so a SkillType member finds a row only if its numeric value
        /// equals that row's skillID.
        /// </summary>
        public SkillDataParam GetSkillData(GameConstants.SkillType type) { return GetSkillData((int)type); }
        /// <summary>
        /// A skill counts as owned when its level is above 0; the filter is lazy and reads levels
        /// when it is enumerated.
        /// </summary>
        public IEnumerable<SkillDataParam> WherePossession(UserPossessionData data) { return param.Where(x => data.GetSkillLevel(x.skillID) > 0); }
        public IEnumerable<SkillDataParam> WhereNewPossession(UserPossessionData data) { return WherePossession(data).Where(x => data.IsSkillNew(x.skillID)); }
    }
}
