/*
 * Stores each character's saved customization, keyed by character id, and answers queries by
 * combining that record with master data from MasterDataManager. Every accessor goes through
 * GetCharaData, so reading any value for an unseen id creates and stores a default record. Levels
 * are capped by MaxLevel. Fragments can unlock a character. Dress ids that were never set fall
 * back to the master defaults.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame.UserData
{
    public class CharaCustomizeData
    {
        /// <summary>
        /// Entries are added by GetCharaData and are not removed anywhere in this class.
        /// </summary>
        public Dictionary<int, UserCustomizeCharaData> Characters = new Dictionary<int, UserCustomizeCharaData>();

        static MasterDataManager Master => MasterDataManager.GetInstance();

        // A character's record is made on first use from the master row: default skill, abilities and dress, the first title, level 1.
        public UserCustomizeCharaData GetCharaData(int charaId)
        {
            if (!Characters.TryGetValue(charaId, out var data))
            {
                var param = Master.CharaData.GetCharaData(charaId);
                // The title defaults to the first Shogo row's id, or 0 when that table is empty.
                // The record is stored before it is filled, so a missing master row still leaves a
                // record with default values.
                data = Characters[charaId] = new UserCustomizeCharaData { charaID = charaId, shogoID = Master.Shogo.param.FirstOrDefault()?.id ?? 0 };
                if (param != null)
                {
                    // Index 1 of skillIDs is the default selectable skill, while GetUniqueSkillID
                    // reads index 0. With fewer than two ids the skill stays 0.
                    data.skillID = param.skillIDs.Length > 1 ? param.skillIDs[1] : 0;
                    // Copies only as many ids as both arrays hold. Three slots and a master list
                    // of [5, 8] give [5, 8, 0].
                    for (int i = 0; i < data.abilityID.Length && i < param.abilityIDs.Length; i++) data.abilityID[i] = param.abilityIDs[i];
                    data.HitoHeadAccessaryId = param.defaultHitoHeadAccID; data.HitoBodyAccessaryId = param.defaultHitoBodyAccID;
                    data.HitoFootAccessaryId = param.defaultHitoFootAccID; data.HitoOthersAccessaryId = param.defaultHitoOthersAccID;
                    data.OniHeadAccessaryId = param.defaultOniHeadAccID; data.OniBodyAccessaryId = param.defaultOniBodyAccID;
                    data.OniFootAccessaryId = param.defaultOniFootAccID; data.OniOthersAccessaryId = param.defaultOniOthersAccID;
                    data.weaponAccessaryId = param.defaultOniWeaponAccID;
                }
            }
            return data;
        }

        // Equipped ids, the character's defaults where nothing is equipped.
        public CharacterModelCustomize GetModelParameter(int charaId)
        {
            var d = GetCharaData(charaId);
            var p = Master.CharaData.GetCharaData(charaId);
            // A null or empty saved id falls back to the default. When the master row is missing,
            // the default is null.
            string Or(string id, string def) => string.IsNullOrEmpty(id) ? def : id;
            return new CharacterModelCustomize
            {
                idHitoHeadAcc = Or(d.HitoHeadAccessaryId, p?.defaultHitoHeadAccID),
                idHitoBody = Or(d.HitoBodyAccessaryId, p?.defaultHitoBodyAccID),
                idHitoShoes = Or(d.HitoFootAccessaryId, p?.defaultHitoFootAccID),
                idHitoOthers = Or(d.HitoOthersAccessaryId, p?.defaultHitoOthersAccID),
                idOniHeadAcc = Or(d.OniHeadAccessaryId, p?.defaultOniHeadAccID),
                idOniBody = Or(d.OniBodyAccessaryId, p?.defaultOniBodyAccID),
                idOniShoes = Or(d.OniFootAccessaryId, p?.defaultOniFootAccID),
                idOniOthers = Or(d.OniOthersAccessaryId, p?.defaultOniOthersAccID),
                idOniWeapon = Or(d.weaponAccessaryId, p?.defaultOniWeaponAccID),
            };
        }

        /// <summary>
        /// A master row marked isDefault counts as unlocked even when the saved flag is false, so
        /// UnlockChara(false) cannot lock it.
        /// </summary>
        public bool GetUnlock(int charaId) => GetCharaData(charaId).unlock || (Master.CharaData.GetCharaData(charaId)?.isDefault ?? false);
        public void UnlockChara(int charaId, bool unlock) => GetCharaData(charaId).unlock = unlock;

        public int GetCharaFragment(int charaId) => GetCharaData(charaId).fragment;

        // Fragments add up; the character unlocks once it holds as many as its master row needs.
        public void AddCharaFragment(int charaId, int count)
        {
            var data = GetCharaData(charaId);
            data.fragment += count;
            var param = Master.CharaData.GetCharaData(charaId);
            // This only ever sets unlock to true. For example, with needKakeraNum 10, holding 7
            // and adding 3 reaches 10 and unlocks. A negative count lowers fragments but does not
            // relock.
            if (param != null && data.fragment >= param.needKakeraNum) data.unlock = true;
        }

        public int GetLevel(int charaId) => GetCharaData(charaId).level;

        /// <summary>
        /// With 50 EXP table rows and limitLevel 40, the max is 40. Without a character config, the
        /// table size alone decides.
        /// </summary>
        int MaxLevel => global::System.Math.Min(Master.EXPTable.param.Count, SystemDataManager.Instance.GameConfigCharacter?.limitLevel ?? int.MaxValue);

        public bool IsLevelMax(int charaId) => GetLevel(charaId) >= MaxLevel;

        // Experience is a running total; level L starts at the EXP table's value for L.
        public float GetExpProgress(int charaId)
        {
            var d = GetCharaData(charaId);
            // At max level the bar reads full. Otherwise, level 3 with a threshold of 100 at level
            // 3 and 250 at level 4, holding 175 experience, gives 0.5. A table that does not rise
            // also gives 1.
            if (d.level >= MaxLevel) return 1f;
            int from = Master.EXPTable.GetExperiencePoint(d.level), to = Master.EXPTable.GetExperiencePoint(d.level + 1);
            return to <= from ? 1f : UnityEngine.Mathf.Clamp01((float)(d.experiencePoint - from) / (to - from));
        }

        // Adds experience and returns how many levels it gave.
        public int GainExperience(int charaId, int exp)
        {
            var d = GetCharaData(charaId);
            int max = MaxLevel, count = 0;
            d.experiencePoint += exp;
            // Several levels can be gained in one call. From level 1 with 0 experience, thresholds
            // of 100 for level 2 and 300 for level 3, gaining 350 returns 2.
            while (d.level < max && d.experiencePoint >= Master.EXPTable.GetExperiencePoint(d.level + 1))
            {
                d.level++;
                count++;
            }
            // At max level, experience is trimmed to that level's threshold, so surplus beyond it
            // is not kept.
            if (d.level >= max) d.experiencePoint = global::System.Math.Min(d.experiencePoint, Master.EXPTable.GetExperiencePoint(max));
            return count;
        }

        public int GetLevelBonus(int charaId) => GetCharaData(charaId).levelBonus;
        public void AddLevelBonus(int charaId, int count) => GetCharaData(charaId).levelBonus += count;

        public bool ConsumeLevelBonus(int charaId, int count)
        {
            var d = GetCharaData(charaId);
            // When the balance is short, this returns false and leaves the balance unchanged.
            // Consuming exactly the balance succeeds and leaves 0.
            if (d.levelBonus < count) return false;
            d.levelBonus -= count;
            return true;
        }

        public int GetSkillID(int charaId)
        {
            var d = GetCharaData(charaId);
            var p = Master.CharaData.GetCharaData(charaId);
            // A saved skill of 0 is replaced by the master's index-1 skill when the master has at
            // least two ids.
            return d.skillID > 0 || p == null || p.skillIDs.Length < 2 ? d.skillID : p.skillIDs[1];
        }

        public int GetUniqueSkillID(int charaId) => Master.CharaData.GetCharaData(charaId)?.skillIDs.FirstOrDefault() ?? 0;

        // Slot 1 is the character's own ability; slots 2 and 3 are chosen.
        public int GetAbilityID(int charaId, int slot)
        {
            // FirstOrDefault on an empty abilityIDs array gives 0, not null. The saved slot 1 is
            // therefore used only when the master row itself is missing.
            if (slot == 1) return Master.CharaData.GetCharaData(charaId)?.abilityIDs.FirstOrDefault() ?? GetCharaData(charaId).GetAbilityID(1);
            return GetCharaData(charaId).GetAbilityID(slot);
        }

        public void SetAbilityID(int charaId, int slot, int abilityId)
        {
            var d = GetCharaData(charaId);
            // Slots are 1-based, so slot 2 writes index 1. Slot 1 and out-of-range slots are
            // ignored.
            if (slot >= 2 && slot <= d.abilityID.Length) d.abilityID[slot - 1] = abilityId;
        }

        public int GetShogoID(int charaId) => GetCharaData(charaId).shogoID;
        public void SetShogoID(int charaId, int shogoId) => GetCharaData(charaId).shogoID = shogoId;

        static bool IsOni(GameConstants.Role role) => role == GameConstants.Role.Oni;

        // Unset slots hold the role's chat categories in master order.
        public GameConstants.ChatCategory GetChatCategory(int charaId, GameConstants.Role role, int slot)
        {
            // The key joins a role prefix and the slot number; an oni slot 0 is "oni0". Every role
            // other than Oni uses "hito".
            if (GetCharaData(charaId).chatCategory.TryGetValue((IsOni(role) ? "oni" : "hito") + slot, out var category)) return category;
            // Distinct keeps the first-seen order of the master rows. Here slot is a 0-based
            // index, and any slot past the end yields Invalid.
            var categories = Master.ChatData.param.Where(c => IsOni(c.role) == IsOni(role)).Select(c => c.category).Distinct().ToList();
            return slot < categories.Count ? categories[slot] : GameConstants.ChatCategory.Invalid;
        }

        public void SetChatCategory(int charaId, GameConstants.Role role, int slot, GameConstants.ChatCategory category)
        {
            // An explicit category saved here takes precedence over the master-order default.
            GetCharaData(charaId).chatCategory[(IsOni(role) ? "oni" : "hito") + slot] = category;
        }

        /// <summary>
        /// Find may return null; GetChatID then turns that into 0.
        /// </summary>
        public ChatDataParam GetChatData(int charaId, GameConstants.Role role, int slot) => Master.ChatData.Find(charaId, role, GetChatCategory(charaId, role, slot));

        public int GetChatID(int charaId, GameConstants.Role role, int slot) => GetChatData(charaId, role, slot)?.chatID ?? 0;

        // The effect of the accessory worn in the "others" slot for that role.
        public (SpecialEffect, string) GetCharaEffect(int charaId, GameConstants.Role role)
        {
            var model = GetModelParameter(charaId);
            var others = Master.CharaOthers.FindById(IsOni(role) ? model.idOniOthers : model.idHitoOthers);
            // When no accessory matches the worn id, the result is None with an empty parameter
            // string.
            return others == null ? (SpecialEffect.None, "") : (others.effect, others.effectParam);
        }
    }
}
