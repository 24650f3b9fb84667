/*
 * Tracks what the player owns: gear and item counts, accessories with their acquisition time,
 * skill and ability levels, collected emotes, titles, BGM and chats, trophies and shop purchase
 * counts. Most acquisitions are recorded once and add a key to NewItems. That key is a kind prefix
 * joined to the id, and the Is New and Release New methods read and remove it. Skill and ability
 * levels are capped by master data read through MasterDataManager. Every count getter reads a
 * missing key as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame.UserData
{
    public class UserPossessionData
    {
        /// <summary>
        /// Keyed by the int value of the GameConstants.Gear enum.
        /// </summary>
        public Dictionary<int, int> Gear = new Dictionary<int, int>();
        public Dictionary<string, int> Items = new Dictionary<string, int>();
        public Dictionary<string, long> Accessaries = new Dictionary<string, long>();
        public Dictionary<int, int> SkillLevels = new Dictionary<int, int>();
        public Dictionary<int, int> AbilityLevels = new Dictionary<int, int>();
        public List<int> AbilityMasters = new List<int>();
        public List<int> Emotes = new List<int>(), Shogos = new List<int>(), BGMs = new List<int>(), Chats = new List<int>();
        public List<string> Trophies = new List<string>();
        public Dictionary<string, int> ShopReceipts = new Dictionary<string, int>();
        public List<string> NewItems = new List<string>();

        static MasterDataManager Master => MasterDataManager.GetInstance();
        /// <summary>
        /// Current UTC time in Unix seconds, used as the accessory acquisition time when none is
        /// given.
        /// </summary>
        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Keys join kind and id with no separator, so "SKIL" and 12 give "SKIL12". MarkNew stores
        /// each key at most once.
        /// </summary>
        void MarkNew(string kind, object id) { if (!NewItems.Contains(kind + id)) NewItems.Add(kind + id); }
        bool IsNew(string kind, object id) => NewItems.Contains(kind + id);
        void ReleaseNew(string kind, object id) => NewItems.Remove(kind + id);

        public int GetGear(GameConstants.Gear gear) => Gear.TryGetValue((int)gear, out var n) ? n : 0;
        /// <summary>
        /// A gear type not yet held is counted from zero.
        /// </summary>
        public void AddGear(GameConstants.Gear gear, int count) => Gear[(int)gear] = GetGear(gear) + count;

        public bool ConsumeGear(GameConstants.Gear gear, int count)
        {
            // When fewer are held than requested, this returns false and leaves the count
            // unchanged; holding 3 and consuming 5 fails.
            if (GetGear(gear) < count) return false;
            Gear[(int)gear] = GetGear(gear) - count;
            return true;
        }

        public int GetItemNum(string id) => Items.TryGetValue(id, out var n) ? n : 0;
        public void IncreaseItemNum(string id, int count) => Items[id] = GetItemNum(id) + count;

        public bool DecreaseItemNum(string id, int count)
        {
            // Same rule as gear: a short balance returns false and leaves the count unchanged.
            if (GetItemNum(id) < count) return false;
            Items[id] = GetItemNum(id) - count;
            return true;
        }

        /// <summary>
        /// A null id reads as not owned, so ContainsKey is never reached with null.
        /// </summary>
        public bool GetAccessaryPossession(string id) => id != null && Accessaries.ContainsKey(id);

        public void SetAccessaryPossession(string id, long getTime = 0)
        {
            // An accessory already owned keeps its first time and is not marked new again.
            if (GetAccessaryPossession(id)) return;
            // A getTime of zero or less records the current time instead.
            Accessaries[id] = getTime > 0 ? getTime : Now;
            MarkNew("ACC", id);
        }

        public long GetAccessaryPossessionGetTime(string id) => id != null && Accessaries.TryGetValue(id, out var t) ? t : 0;
        public bool IsAccessaryNew(string id) => IsNew("ACC", id);
        public void ReleaseAccessaryNew(string id) => ReleaseNew("ACC", id);

        // Owned dress items that this character can wear in that role (weapons are the oni's).
        public int GetAccessaryPossesionCountSliceChara(int charaId, GameConstants.Role role)
        {
            var m = Master;
            var equipRole = role == GameConstants.Role.Oni ? CharaEquipRole.ONI : CharaEquipRole.HITO;
            int count = 0;
            foreach (var id in Accessaries.Keys)
            {
                CharaEquipParam e = null;
                // The first four characters of the id select the master tables. Ids shorter than
                // four characters, or with another prefix, leave e null and are not counted.
                switch (id.Length >= 4 ? id.Substring(0, 4) : "")
                {
                    // Each case finds the dress item by id and then the equip rule for its series.
                    // A missing item leaves e null.
                    case "HEAD": e = m.CharaHeadAcc.FindById(id) is var h && h != null ? m.CharaHeadAccEquip.Find(h.seriesId) : null; break;
                    case "BODY": e = m.CharaBody.FindById(id) is var b && b != null ? m.CharaBodyEquip.Find(b.seriesId) : null; break;
                    case "SHOE": e = m.CharaFoot.FindById(id) is var f && f != null ? m.CharaFootEquip.Find(f.seriesId) : null; break;
                    case "OTHR": e = m.CharaOthers.FindById(id) is var o && o != null ? m.CharaOthersEquip.Find(o.seriesId) : null; break;
                    // Weapon ids are looked up only for the oni role, so WEAP and WEPN ids are not
                    // counted for hito.
                    case "WEAP": case "WEPN": e = equipRole == CharaEquipRole.ONI && m.CharaWeapon.FindById(id) is var w && w != null ? m.CharaWeaponEquip.Find(w.seriesId) : null; break;
                }
                // An item counts when its rule allows this character and either allows the role or
                // the id starts with "WE", which lets weapons bypass the role test.
                if (e != null && e.isEquipChara(charaId) && (e.isEquipRole(equipRole) || id.StartsWith("WE"))) count++;
            }
            return count;
        }

        /// <summary>
        /// A skill or ability missing from master data has no cap, because int.MaxValue is used as
        /// the max.
        /// </summary>
        int SkillMax(int id) => Master.SkillData.GetSkillData(id)?.maxLv ?? int.MaxValue;
        int AbilityMax(int id) => Master.AbilityData.GetAbilityData(id)?.maxLv ?? int.MaxValue;

        public int GetSkillLevel(int id) => SkillLevels.TryGetValue(id, out var n) ? n : 0;

        public void IncreaseSkillLevel(int id, int count = 1)
        {
            // Leveling up from 0 marks the skill new. The level then rises by count, capped at
            // maxLv: with maxLv 5, level 4 plus 3 gives 5.
            if (GetSkillLevel(id) == 0) MarkNew("SKIL", id);
            SkillLevels[id] = Math.Min(GetSkillLevel(id) + count, SkillMax(id));
        }

        public bool IsSkillLevelMax(int id) => GetSkillLevel(id) >= SkillMax(id);
        public bool IsSkillNew(int id) => IsNew("SKIL", id);
        public void ReleaseSkillNew(int id) => ReleaseNew("SKIL", id);

        public int GetAbilityLevel(int id) => AbilityLevels.TryGetValue(id, out var n) ? n : 0;

        public void IncreaseAbilityLevel(int id, int count = 1)
        {
            // Abilities follow the same rule: leveling up from 0 marks them new, and the level is
            // capped at the master's maxLv.
            if (GetAbilityLevel(id) == 0) MarkNew("ABIL", id);
            AbilityLevels[id] = Math.Min(GetAbilityLevel(id) + count, AbilityMax(id));
        }

        public bool IsAbilityLevelMax(int id) => GetAbilityLevel(id) >= AbilityMax(id);
        public bool IsAbilityMaster(int id) => AbilityMasters.Contains(id);
        /// <summary>
        /// Adds an ability id at most once.
        /// </summary>
        public void SetAbilityMaster(int id) { if (!IsAbilityMaster(id)) AbilityMasters.Add(id); }
        public bool IsAbilityNew(int id) => IsNew("ABIL", id);
        public void ReleaseAbilityNew(int id) => ReleaseNew("ABIL", id);

        /// <summary>
        /// Adds the id and calls markNew only when the id is absent, so owning it again neither
        /// duplicates it nor flags it again.
        /// </summary>
        static void Own(List<int> list, int id, Action markNew) { if (!list.Contains(id)) { list.Add(id); markNew(); } }

        public bool GetEmotePossession(int id) => Emotes.Contains(id);
        public void SetEmotePossession(int id, long getTime = 0) => Own(Emotes, id, () => MarkNew("EMOT", id));
        public bool GetShogoPossession(int id) => Shogos.Contains(id);
        public void SetShogoPossession(int id, long getTime = 0) => Own(Shogos, id, () => MarkNew("SHOG", id));
        public bool IsShogoNew(int id) => IsNew("SHOG", id);
        public void ReleaseShogoNew(int id) => ReleaseNew("SHOG", id);
        public bool GetBGMPossession(int id) => BGMs.Contains(id);
        public void SetBGMPossession(int id, long getTime = 0) => Own(BGMs, id, () => MarkNew("BGMU", id));
        public bool IsBGMNew(int id) => IsNew("BGMU", id);
        public void ReleaseBGMNew(int id) => ReleaseNew("BGMU", id);
        public bool GetChatPossession(int id) => Chats.Contains(id);
        public void SetChatPossession(int id, long getTime = 0) => Own(Chats, id, () => MarkNew("CHAT", id));
        public bool IsChatNew(int id) => IsNew("CHAT", id);
        public void ReleaseChatNew(int id) => ReleaseNew("CHAT", id);

        public string[] GetTrophyList() => Trophies.ToArray();
        /// <summary>
        /// Duplicate trophy ids are ignored.
        /// </summary>
        internal void AddTrophy(string id) { if (!Trophies.Contains(id)) Trophies.Add(id); }

        // Purchases per shop item id; the shop's stock limit is checked against this count.
        public void AddShopReceipt(string id) => ShopReceipts[id] = GetStockCount(id) + 1;
        /// <summary>
        /// A missing id reads as 0, so the first AddShopReceipt stores 1.
        /// </summary>
        public int GetStockCount(string id) => ShopReceipts.TryGetValue(id, out var n) ? n : 0;
    }
}
