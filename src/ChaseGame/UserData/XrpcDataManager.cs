/*
 * Keeps one player's save data and gift and gacha receipts in a single lazily made instance, and
 * talks to XrpcServer to check in, check out, load, save and draw gacha. Every call except the
 * gacha draw runs through CoCall, which waits one frame, stores the outcome in ErrorType and
 * raises OnChangeConnectionState before and after. A receipt counts as pending until its ghid is
 * marked received; CoSaveAll sends those ghids with the data and only then drops them locally. Add
 * and Check route an item id by its four-letter prefix to possession or character data, falling
 * back to trophies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Newtonsoft.Json;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame.UserData
{
    public class XrpcDataManager
    {
        /// <summary>
        /// Serialized as one JSON document by CoSaveAll and read back by CoLoadAll; each part
        /// starts as a new empty object.
        /// </summary>
        public class SaveData
        {
            /// <summary>
            /// A new SaveData is stamped with the current DataVersion; a loaded one keeps the
            /// number from the JSON, which CoLoadAll compares against DataVersion.
            /// </summary>
            public int version = DataVersion;
            public UserPlay UserPlay = new UserPlay();
            public UserCustomizeData UserCustomize = new UserCustomizeData();
            public CharaCustomizeData CharaCustomize = new CharaCustomizeData();
            public UserPossessionData PossessionData = new UserPossessionData();
            public UserStatsData StatsData = new UserStatsData();
            public UserMissionData MissionData = new UserMissionData();
            public UserLeagueData LeagueData = new UserLeagueData();
            public UserRankingData RankingData = new UserRankingData();
            public UserEventData EventData = new UserEventData();
            public UserTALBETORData TALBETORData = new UserTALBETORData();
        }

        public const int DataVersion = 1;
        static XrpcDataManager s_instance;
        /// <summary>
        /// Made on first read. DestroyAsync nulls it, so the next read builds a fresh instance with
        /// empty data and no receipts.
        /// </summary>
        public static XrpcDataManager Instance => s_instance ?? (s_instance = new XrpcDataManager());

        SaveData m_data = new SaveData();
        /// <summary>
        /// Every receipt fetched from the server plus those added by gacha draws; received ones
        /// stay here until a successful save removes them.
        /// </summary>
        List<UserReceiptData> m_receipts = new List<UserReceiptData>();
        List<UserReceiptData> m_gachaData = new List<UserReceiptData>();
        /// <summary>
        /// Ghids marked received since the last successful save, without duplicates; CoSaveAll
        /// sends them along with the data.
        /// </summary>
        readonly List<string> m_receivedGhids = new List<string>();

        /// <summary>
        /// Raised with true before a server call and false after it, together with the kind of
        /// call.
        /// </summary>
        public event Action<ConnectionType, bool> OnChangeConnectionState;
        /// <summary>
        /// Outcome of the last call run through CoCall; gacha draws report in GachaErrorType
        /// instead.
        /// </summary>
        public XrpcMethodErrorType ErrorType { get; private set; }
        public XrpcMethodErrorType GachaErrorType { get; private set; }
        public bool IsOlderVersion { get; private set; }

        public UserPlay UserPlay => m_data.UserPlay;
        public UserCustomizeData UserCustomize => m_data.UserCustomize;
        public CharaCustomizeData CharaCustomize => m_data.CharaCustomize;
        public UserPossessionData PossessionData => m_data.PossessionData;
        public UserStatsData StatsData => m_data.StatsData;
        public UserMissionData MissionData => m_data.MissionData;
        public UserLeagueData LeagueData => m_data.LeagueData;
        public UserRankingData RankingData => m_data.RankingData;
        public UserEventData EventData => m_data.EventData;
        public UserTALBETORData TALBETORData => m_data.TALBETORData;

        /// <summary>
        /// Recomputed on each enumeration, so a receipt drops out as soon as its ghid is marked
        /// received, even before a save.
        /// </summary>
        IEnumerable<UserReceiptData> Pending => m_receipts.Where(r => !m_receivedGhids.Contains(r.ghid));
        public IEnumerable<UserReceiptData> RequestedReceipts => Pending;
        public IEnumerable<UserReceiptData> LoginBonusReceipts => Pending.Where(r => r.gachatype == "LOGINBONUS");
        public IEnumerable<UserReceiptData> PresentReceipts => Pending.Where(r => r.gachatype == "PRESENT");
        /// <summary>
        /// Unlike the lists above, not filtered by received ghids.
        /// </summary>
        public IEnumerable<UserReceiptData> GachaDataList => m_gachaData;

        static string RefId => UJKPlaySession.Instance.refId;
        static string Location => UjkXrpcModule.GetLocationId();

        public static IEnumerator DestroyAsync()
        {
            // Waits one frame before clearing, so the instance stays in place for the rest of the
            // current frame.
            yield return null;
            s_instance = null;
        }

        // One frame for the round trip, with the connection state raised around it.
        IEnumerator CoCall(ConnectionType type, Func<XrpcMethodErrorType> call)
        {
            OnChangeConnectionState?.Invoke(type, true);
            yield return null;
            // ErrorType changes only here, after the frame wait; reading it while the coroutine is
            // still running gives the previous call's outcome.
            ErrorType = call();
            OnChangeConnectionState?.Invoke(type, false);
        }

        public IEnumerator CoCheckIn()
        {
            // A refused check-in is reported as Conflict.
            return CoCall(ConnectionType.CHECK_IN, () => XrpcServer.CheckIn(RefId, Location) ? XrpcMethodErrorType.None : XrpcMethodErrorType.Conflict);
        }

        public IEnumerator CoCheckOut()
        {
            return CoCall(ConnectionType.CHECK_OUT, () =>
            {
                // Without a play session ref id there is nothing to check out; the call still
                // reports None.
                if (RefId != null) XrpcServer.CheckOut(RefId, Location);
                return XrpcMethodErrorType.None;
            });
        }

        // A new player starts in the running league season, so there is no season change to show.
        public void SetNewData()
        {
            // Replaces all save data with defaults and forgets fetched receipts and received
            // marks; gacha data is left as it is.
            m_data = new SaveData();
            // With no league info the season id is 0.
            m_data.LeagueData.SeasonId = SystemDataManager.Instance.League?.season_id ?? 0;
            m_receipts.Clear();
            m_receivedGhids.Clear();
            IsOlderVersion = false;
        }

        // Loads the saved data and the pending receipts; no saved data yet answers Http404.
        public IEnumerator CoLoadAll(string rankingId, List<string> avoidList)
        {
            return CoCall(ConnectionType.LOAD, () =>
            {
                var json = XrpcServer.Load(RefId);
                // Receipts are refreshed before the save data is replaced, also when no save
                // exists yet.
                LoadReceipts();
                m_data = json == null ? new SaveData() : JsonConvert.DeserializeObject<SaveData>(json);
                // With no saved JSON the data is reset to defaults and the call returns before the
                // version and rank steps, so IsOlderVersion keeps its previous value.
                if (json == null) return XrpcMethodErrorType.Http404;
                // True only when the save comes from a newer data version, e.g. saved version 2
                // against DataVersion 1; an equal or lower version gives false.
                IsOlderVersion = m_data.version > DataVersion;
                // NowRank is not taken from the save but looked up for the given ranking id on
                // every load.
                m_data.RankingData.NowRank = RankingDataManager.RankOf(rankingId, m_data.RankingData);
                return XrpcMethodErrorType.None;
            });
        }

        public IEnumerator LoadInEntry(string rankingId, List<string> avoidList) => CoLoadAll(rankingId, avoidList);

        // Only the gacha receipts not received yet.
        public IEnumerator CoLoadOnlyGachaData(List<string> avoidList)
        {
            return CoCall(ConnectionType.LOAD, () =>
            {
                // With no ref id the previous receipts are kept, rather than emptied as
                // LoadReceipts would do.
                if (RefId != null) LoadReceipts();
                // Keeps pending receipts that are neither LOGINBONUS nor PRESENT and whose base id
                // is not in avoidList; a null avoidList excludes nothing.
                m_gachaData = Pending.Where(r => IsGachaReceipt(r.gachatype) && (avoidList == null || !avoidList.Contains(r.baseid))).ToList();
                return XrpcMethodErrorType.None;
            });
        }

        /// <summary>
        /// Any type other than the two gift types counts as gacha, null included.
        /// </summary>
        static bool IsGachaReceipt(string type) => type != "LOGINBONUS" && type != "PRESENT";

        void LoadReceipts()
        {
            // Replaces the receipt list rather than merging into it; no ref id gives an empty
            // list.
            m_receipts = RefId == null ? new List<UserReceiptData>() : JsonConvert.DeserializeObject<List<UserReceiptData>>(XrpcServer.Receipts(RefId));
        }

        public IEnumerator CoSaveAll(bool isNewData)
        {
            return CoCall(ConnectionType.SAVE, () =>
            {
                // Runs before serializing, so the cleared marks are part of the saved JSON.
                MissionData.MarkAllCleared();
                // On failure receipts and received marks are kept, so a later save sends the same
                // ghids again.
                if (!XrpcServer.Save(RefId, JsonConvert.SerializeObject(m_data), m_receivedGhids)) return XrpcMethodErrorType.Connection;
                // Only after a successful save are received receipts dropped locally and their
                // marks cleared.
                m_receipts.RemoveAll(r => m_receivedGhids.Contains(r.ghid));
                m_receivedGhids.Clear();
                return XrpcMethodErrorType.None;
            });
        }

        public IEnumerator CoDrawGacha(string gachaId, GachaType.KAISU kaisu, bool isFree)
        {
            // Does not go through CoCall, so ErrorType is left untouched by a draw.
            OnChangeConnectionState?.Invoke(ConnectionType.GACHA, true);
            yield return null;
            // NDRAWS asks for 5 draws, any other count for 1.
            var json = XrpcServer.DrawGacha(RefId, gachaId, kaisu == GachaType.KAISU.NDRAWS ? 5 : 1);
            // No response gives an empty list and, further down, Http404.
            m_gachaData = json == null ? new List<UserReceiptData>() : JsonConvert.DeserializeObject<List<UserReceiptData>>(json);
            int draw = 0;
            // Counts only receipts whose type neither starts with OMAKE nor equals EXCHANGE; a
            // DebugIO.GachaItems entry at that position from 0 replaces the base id, e.g. entries
            // 0 and 2 change the first and third such receipts and leave the second.
            foreach (var receipt in m_gachaData.Where(r => !r.gachatype.StartsWith("OMAKE") && r.gachatype != "EXCHANGE"))
            {
                if (DebugIO.GachaItems.TryGetValue(draw++, out var baseId)) receipt.baseid = baseId;
            }
            // Drawn receipts join the pending list until they are marked received and saved.
            m_receipts.AddRange(m_gachaData);
            GachaErrorType = json == null ? XrpcMethodErrorType.Http404 : XrpcMethodErrorType.None;
            OnChangeConnectionState?.Invoke(ConnectionType.GACHA, false);
        }

        /// <summary>
        /// A ghid already marked is ignored, so a save never sends one twice.
        /// </summary>
        public void AddReceivedReceipt(string ghid) { if (!m_receivedGhids.Contains(ghid)) m_receivedGhids.Add(ghid); }
        public void AddReceivedReceipts(IEnumerable<string> ghids) { foreach (var g in ghids) AddReceivedReceipt(g); }
        public void ClearReceivedReceipts() => m_receivedGhids.Clear();

        /// <summary>
        /// The first four characters name the category; a null or shorter id gives an empty
        /// category, which no case matches.
        /// </summary>
        static string Kind(string id) => id != null && id.Length >= 4 ? id.Substring(0, 4) : "";
        /// <summary>
        /// Parses everything after the prefix, e.g. SKIL12 gives 12; a non-numeric rest gives 0.
        /// Only called after Kind matched, so the id has at least four characters.
        /// </summary>
        static int No(string id) => int.TryParse(id.Substring(4), out var n) ? n : 0;

        // Grants an item by the category its id starts with; false for an id of no known category.
        public bool Add(string id, int count)
        {
            var p = PossessionData;
            switch (Kind(id))
            {
                // Accessory ids are stored whole, prefix included; six prefixes share this path.
                case "HEAD": case "BODY": case "SHOE": case "OTHR": case "WEAP": case "WEPN": p.SetAccessaryPossession(id); return true;
                // count raises the level by that many steps for the numbered skill.
                case "SKIL": p.IncreaseSkillLevel(No(id), count); return true;
                case "ABIL": p.IncreaseAbilityLevel(No(id), count); return true;
                case "EMOT": p.SetEmotePossession(No(id)); return true;
                case "SHOG": p.SetShogoPossession(No(id)); return true;
                case "BGMU": p.SetBGMPossession(No(id)); return true;
                case "CHAT": p.SetChatPossession(No(id)); return true;
                // Fragments add count; CHAR unlocks the character and ignores count.
                case "FRAG": CharaCustomize.AddCharaFragment(No(id), count); return true;
                case "CHAR": CharaCustomize.UnlockChara(No(id), true); return true;
                case "GEAR": p.AddGear((GameConstants.Gear)No(id), count); return true;
                // Consumables are keyed by the whole id, like accessories.
                case "CONS": p.IncreaseItemNum(id, count); return true;
            }
            // Any other id is granted only when the trophy master table lists it.
            if (MasterDataManager.GetInstance().Trophy.param.Any(t => t.id == id))
            {
                p.AddTrophy(id);
                return true;
            }
            return false;
        }

        // Whether the item is owned.
        public bool Check(string id)
        {
            var p = PossessionData;
            switch (Kind(id))
            {
                case "HEAD": case "BODY": case "SHOE": case "OTHR": case "WEAP": case "WEPN": return p.GetAccessaryPossession(id);
                case "SKIL": return p.GetSkillLevel(No(id)) > 0;
                case "ABIL": return p.GetAbilityLevel(No(id)) > 0;
                case "EMOT": return p.GetEmotePossession(No(id));
                case "SHOG": return p.GetShogoPossession(No(id));
                case "BGMU": return p.GetBGMPossession(No(id));
                case "CHAT": return p.GetChatPossession(No(id));
                // Fragment and character ids both ask whether the character is unlocked, so
                // fragments alone read as not owned.
                case "FRAG": case "CHAR": return CharaCustomize.GetUnlock(No(id));
                case "GEAR": return p.GetGear((GameConstants.Gear)No(id)) > 0;
                case "CONS": return p.GetItemNum(id) > 0;
            }
            // Every other id, null or short ones included, is looked up in the owned trophy list.
            return p.GetTrophyList().Contains(id);
        }
    }
}
