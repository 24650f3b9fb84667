/*
 * Holds the state of one level-up choice, which is a skill or an ability. Each typed SetData sets
 * one of them and nulls the other, and SetDisabled nulls both. Typed SetData derives Status from
 * the target level, the user's current level and the available bonus, then raises InitializeData.
 * Status and IsActive raise their own events only when they change. Name, cost and max flags are
 * computed on each read from these fields, and SetOutputEvent wraps a handler so a click reports
 * this item.
 */
using UnityEngine;

using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    public class LvupSettingItemData : MonoBehaviour
    {
        // 定数 
        public const int INVALID_ID = -1;
        public const string INVALID_TEXT = "";
        public const int REQUIRE_BONUS_VALUE = 1;
        public const int INVALID_LEVEL = -1;

        // アイテムの実体（スキルかアビリティ）
        private SkillDataParam m_skill = null;
        private AbilityParam m_ability = null;

        // 変数
        private int m_level;
        private int m_userLevel;

        private STATUS m_status;
        private bool m_isActive = false;

        // UI
        public global::System.Action<LvupSettingItemData> InitializeData;
        public global::System.Action<STATUS> UpdateItemStatus;
        public global::System.Action<bool> UpdateItemActive;

        public global::System.Action OutputAction = null;

        /// <summary>
        /// AVAILABLE shares ON's value, so comparing with either one is the same test.
        /// </summary>
        public enum STATUS
        {
            ON,
            AVAILABLE = ON,
            SELECT,
            COMP,
            MASTER,
            OFF,
            DISABLE
        }

        //***取得用****
        public SkillDataParam SkillData
        {
            get => m_skill;
        }

        public AbilityParam AbilityData
        {
            get => m_ability;
        }

        public int ItemID
        {
            get
            {
                // Returns INVALID_ID when neither a skill nor an ability is set.
                if (m_skill == null && m_ability == null)
                    return INVALID_ID;
                return IsSkill ? m_skill.skillID : m_ability.abilityID;
            }
        }

        public int ItemLevel
        {
            get => m_level;
        }

        public bool IsUserMax
        {
            get
            {
                // An ABILITY-category ability is at max once the user level reaches maxLv, for
                // example maxLv 5 with user level 5. BOOST uses the IsUserMaster flag instead. Any
                // other category, or no item at all, gives false.
                if (IsAbility)
                {
                    if (m_ability.category == GameConstants.AbilityCategory.ABILITY)
                        return m_userLevel >= m_ability.maxLv;
                    else if (m_ability.category == GameConstants.AbilityCategory.BOOST)
                        return IsUserMaster;
                }
                else if (IsSkill)
                {
                    return m_userLevel >= m_skill.maxLv;
                }
                return false;
            }
        }

        public bool IsUserMaster { get; set; } = false;

        public int UserLevel
        {
            get => m_userLevel;
        }

        public string UserLevelString
        {
            get
            {
                // Formatted by the skill or the ability, whichever is set, using the user's
                // current level.
                return IsSkill ? m_skill.GetSkillLevelStringWithColor(m_userLevel) : m_ability.GetAbilityLevelStringWithColor(m_userLevel);
            }
        }

        public bool IsMaster
        {
            get
            {
                if (!IsAbility)
                    return false;

                // Only a BOOST ability whose target level exceeds maxLv counts as master. For
                // example, with maxLv 3, level 4 gives true and level 3 gives false.
                return (m_ability.category == GameConstants.AbilityCategory.BOOST) && (m_level > m_ability.maxLv);
            }
        }

        public string ItemName
        {
            get
            {
                if (m_skill == null && m_ability == null)
                    return INVALID_TEXT;
                if (IsSkill)
                {
                    // Level 1 uses the base name, and level n of 2 or more uses lvupTitle[n-2], so
                    // level 3 reads lvupTitle[1]. A master level shows the MASTER text instead of
                    // indexing. Since IsMaster is false for skills, skills always index.
                    if (m_level > 1)
                    {
                        return IsMaster ? "ＭＡＳＴＥＲ" : m_skill.lvupTitle[m_level - 2];
                    }
                    else
                    {
                        return m_skill.name;
                    }
                }
                else
                {
                    if (m_level > 1)
                    {
                        return IsMaster ? "ＭＡＳＴＥＲ" : m_ability.lvupTitle[m_level - 2];
                    }
                    else
                    {
                        return m_ability.name;
                    }
                }
            }
        }

        public bool IsSkill
        {
            get => m_skill != null;
        }

        public bool IsAbility
        {
            get => m_ability != null;
        }

        public int UpLevel
        {
            get => RequireBonus;
        }

        public int RequireBonus
        {
            // For example, target level 4 with user level 2 gives 2. The result is zero or
            // negative once the level is reached. UpLevel returns the same value.
            get => m_level - m_userLevel;
        }

        public STATUS Status
        {
            get => m_status;
            set
            {
                if (m_status != value)
                {
                    m_status = value;
                    CallbackUtil.InvokeSafety(UpdateItemStatus, m_status);
                }
            }
        }

        public bool IsActive
        {
            get => m_isActive;
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    CallbackUtil.InvokeSafety(UpdateItemActive, m_isActive);
                }
            }
        }

        // 出力アクションの設定
        public void SetOutputEvent(global::System.Action<LvupSettingItemData> output)
        {
            OutputAction = () =>
            {
                output.Invoke(this);
            };
        }

        // 無効化
        private void OnDisable()
        {
            OutputAction = null;
            InitializeData = null;
            UpdateItemStatus = null;
            UpdateItemActive = null;
        }

        // 設定系
        public void SetData(LvupSettingItemData data)
        {
            // Copies from another instance, including m_userLevel, so UserLevel, RequireBonus and
            // IsUserMax on this copy match the source.
            m_ability = data.m_ability;
            m_skill = data.m_skill;
            m_level = data.m_level;
            m_userLevel = data.m_userLevel;
            m_status = data.m_status;
            m_isActive = data.m_isActive;
            IsUserMaster = data.IsUserMaster;

            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(AbilityParam param, int level, int userLv, bool isMaster, int bonus)
        {
            m_ability = param;
            m_skill = null;
            m_level = level;
            m_userLevel = userLv;
            IsUserMaster = isMaster;

            // Checked in order. MASTER needs the user to be at max and this to be a master level.
            // COMP applies when the target is already reached. ON applies when the cost fits the
            // bonus. Otherwise the status is OFF. For example, level 4 with userLv 2 costs 2,
            // giving OFF with bonus 1 and ON with bonus 2. UpdateItemStatus is not raised here;
            // views learn of the status through InitializeData.
            if (IsUserMax && IsMaster)
            {
                m_status = STATUS.MASTER;
            }
            else if (level <= userLv)
            {
                m_status = STATUS.COMP;
            }
            else if (level - userLv <= bonus)
            {
                m_status = STATUS.ON;
            }
            else
            {
                m_status = STATUS.OFF;
            }

            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(SkillDataParam param, int level, int userLv, int bonus)
        {
            m_skill = param;
            m_ability = null;
            m_level = level;
            m_userLevel = userLv;
            // Skills never count as master, so there is no MASTER branch, and IsUserMaster is
            // cleared.
            IsUserMaster = false;

            if (level <= userLv)
            {
                m_status = STATUS.COMP;
            }
            else if (level - userLv <= bonus)
            {
                m_status = STATUS.ON;
            }
            else
            {
                m_status = STATUS.OFF;
            }

            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetDisabled()
        {
            // Levels are left as they were. Only the DISABLE status matters to views, and they
            // hide the item on it.
            m_skill = null;
            m_ability = null;
            m_isActive = false;
            m_status = STATUS.DISABLE;
            IsUserMaster = false;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }
    }
}
