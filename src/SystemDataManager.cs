/*
 * Holds the server's system data as one JSON document and serves typed sections of it on demand.
 * GetSystemData replaces the document and empties the cache. Get and the section properties
 * deserialize a top-level key once and keep that result until the next fetch. GetEventData does
 * the same for entries under "events", but only inside each event's start and stop window, checked
 * against the server clock at UTC+9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using GameServer;
using Newtonsoft.Json.Linq;
using UJKNET.UjkXrpcModuleTypes;

public class SystemDataManager
{
    public enum Result
    {
        Success,
        Failed,
    }

    public class MatchExpValue { public float dev; public int add; }
    public class MatchExp { public List<int> matchingRank = new List<int>(); public List<MatchExpValue> values = new List<MatchExpValue>(); }
    /// <summary>
    /// Fields are filled by name from the JSON section through ToObject, and keys missing from the
    /// JSON keep these initializers.
    /// </summary>
    public class GameConfigData
    {
        public bool hideMatchingRank;
        public int lowRankMatchingThreshold;
        public List<MatchExp> matchExpTable = new List<MatchExp>();
        public int[] matchiWinExp = new int[0];
        public int[] matchiLoseExp = new int[0];
        public int matchingRankLimit;
        public int matchingRankExpLimit;
        public int[] matchingRankToPower = new int[0];
    }
    public class LeagueData { public int season_id; public string title = ""; }
    public class RankUpRow { public GameConstants.MatchingRank rank; public float cont_avg; public float cont_stddev; }
    public class RankUpDataData { public int season_border; public List<RankUpRow> data = new List<RankUpRow>(); }
    public class MissionData { public List<int> missionPageList = new List<int>(); }
    public class ModeSelectConfigData { public int disables; }
    public class GameConfigPracticeData { public List<string> stage = new List<string>(); }
    public class GameConfigCharacterData { public int limitLevel; }
    public class ExpBonusData { public int expMag; }
    public class GachaConfigData { public List<string> avoid_list = new List<string>(); }
    public class KakeraViewData
    {
        public List<int> release = new List<int>();
        public bool IsRelease(int charaId) => release.Contains(charaId);
    }
    public class BirthdayData { public bool replace; public int id; public int chara_id; public string comment1 = "", comment2 = ""; public List<string> reward = new List<string>(); }
    public class SpringBoneData { public bool parallelMode; public bool waitJob; }
    public class AssetLoaderData { public float exclusionWaitTime; }

    static SystemDataManager s_instance;
    /// <summary>
    /// The instance is created lazily on first access.
    /// </summary>
    public static SystemDataManager Instance => s_instance ?? (s_instance = new SystemDataManager());

    /// <summary>
    /// Empty until the first successful fetch, so every section reads as null before then.
    /// </summary>
    JObject m_data = new JObject();
    /// <summary>
    /// Caches one deserialized object per key, including null results, until GetSystemData clears
    /// it.
    /// </summary>
    readonly Dictionary<string, object> m_cache = new Dictionary<string, object>();
    DateTimeOffset m_lastUpdate = DateTimeOffset.MinValue;

    public DateTimeOffset TargetTimeUtc => XrpcServer.Now;
    public DateTimeOffset TargetTimeJst => TargetTimeUtc.ToOffset(TimeSpan.FromHours(9));
    /// <summary>
    /// Before the first successful fetch, m_lastUpdate is DateTimeOffset.MinValue, so this span is
    /// very large.
    /// </summary>
    public TimeSpan LsatUpdateSpan => TargetTimeUtc - m_lastUpdate;

    // Fetches the system data from the server; every section is read again from the new data.
    public void GetSystemData(Action<Result> callback)
    {
        try
        {
            // Parsing runs before any state changes, so a failed fetch or bad JSON keeps the
            // previous data and cache.
            m_data = JObject.Parse(XrpcServer.SystemData());
            // Clearing is needed because the cached objects were built from the old document.
            m_cache.Clear();
            m_lastUpdate = TargetTimeUtc;
            callback?.Invoke(Result.Success);
        }
        catch (Exception e)
        {
            // Failures are logged as a warning and reported through the callback instead of being
            // thrown.
            UnityEngine.Debug.LogWarning("GetSystemData: " + e.Message);
            callback?.Invoke(Result.Failed);
        }
    }

    public T Get<T>(string key) where T : class
    {
        if (!m_cache.TryGetValue(key, out var value))
        {
            // The cache key ignores T, so reading the same key as a different type returns null
            // from the as-cast.
            value = m_cache[key] = m_data[key]?.ToObject<T>();
        }
        return value as T;
    }

    public GameConfigData GameConfig => Get<GameConfigData>("gameConfig");
    public LeagueData League => Get<LeagueData>("league");
    public RankUpDataData RankUpData => Get<RankUpDataData>("rankUp");
    public MissionData Mission => Get<MissionData>("mission");
    /// <summary>
    /// Each ?? fallback returns a fresh empty object on every call, because the cached value stays
    /// null.
    /// </summary>
    public ModeSelectConfigData ModeSelectConfig => Get<ModeSelectConfigData>("modeSelectConfig") ?? new ModeSelectConfigData();
    public GameConfigPracticeData GameConfigPractice => Get<GameConfigPracticeData>("gameConfigPractice");
    public GameConfigCharacterData GameConfigCharacter => Get<GameConfigCharacterData>("gameConfigCharacter");
    public ExpBonusData ExpBonus => Get<ExpBonusData>("expBonus");
    public GachaConfigData GachaConfig => Get<GachaConfigData>("gachaConfig");
    public KakeraViewData KakeraView => Get<KakeraViewData>("kakeraView") ?? new KakeraViewData();
    public List<BirthdayData> Birthday => Get<List<BirthdayData>>("birthday") ?? new List<BirthdayData>();
    public SpringBoneData VerificationSpringBone => Get<SpringBoneData>("verificationSpringBone");
    public AssetLoaderData VerificationAssetLoader => Get<AssetLoaderData>("verificationAssetLoader");
    public PlayScoreRanking OpenRanking => Get<PlayScoreRanking>("openRanking");
    public SystemEnableCharacter EnableCharacter => Get<SystemEnableCharacter>("enableCharacter") ?? new SystemEnableCharacter();
    public SystemVerificationData Verification => Get<SystemVerificationData>("verification");
    public SystemPlayStageData PlayStage => Get<SystemPlayStageData>("playStage");
    public SystemGameConfigBattleItemData GameConfigBattle => Get<SystemGameConfigBattleItemData>("gameConfigBattle");
    public SystemShopItemData ShopItem => Get<SystemShopItemData>("shopItem");
    public List<SystemInformationData> Informations => Get<List<SystemInformationData>>("informations") ?? new List<SystemInformationData>();
    public List<LoginBonusSheet> LoginBonusSheets => Get<List<LoginBonusSheet>>("loginBonusSheets") ?? new List<LoginBonusSheet>();

    // The event's entry under "events", or null when that event is not running at the server's clock.
    public T GetEventData<T>(string eventId) where T : class
    {
        // Null when "events" or this event id is missing.
        var entry = m_data["events"]?[eventId];
        var now = TargetTimeJst.DateTime;
        // The live window includes the start time and excludes the stop time; a stop time that
        // fails to parse becomes DateTime.MinValue, so the event counts as ended.
        if (entry == null || now < TimeConterter.ToLocalizedDateTime((string)entry["starttime"]) || now >= TimeConterter.ToLocalizedDateTime((string)entry["stoptime"])) return null;
        // The prefix keeps event entries apart from top-level section keys in the shared cache,
        // while the time window is still rechecked on every call.
        var key = "events." + eventId;
        if (!m_cache.TryGetValue(key, out var value))
        {
            value = m_cache[key] = entry.ToObject<T>();
        }
        return value as T;
    }
}
