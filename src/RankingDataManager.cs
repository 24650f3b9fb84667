/*
 * Fetches ranking JSON from the game server and deserializes it into PlayScoreRanking, either
 * keeping it as the shared open ranking or using it once to compute a player's place. Both paths
 * fetch through the same synchronous call and treat a null response as no ranking.
 */
using System;
using System.Linq;
using ChaseGame.UserData;
using GameServer;
using Newtonsoft.Json;

public class RankingDataManager
{
    static RankingDataManager s_instance;
    /// <summary>
    /// Lazily created singleton: the first read builds the instance and later reads return that
    /// same one.
    /// </summary>
    public static RankingDataManager Instance => s_instance ?? (s_instance = new RankingDataManager());

    public PlayScoreRanking OpenRanking { get; private set; }

    public void GetRankingData(string rankingId, Action<SystemDataManager.Result> callback)
    {
        var json = XrpcServer.Ranking(rankingId);
        // A null response also clears any ranking kept from an earlier fetch.
        OpenRanking = json == null ? null : JsonConvert.DeserializeObject<PlayScoreRanking>(json);
        callback?.Invoke(json == null ? SystemDataManager.Result.Failed : SystemDataManager.Result.Success);
    }

    public void Clear() => OpenRanking = null;

    // The player's place in the ranking: one more than the records scoring above the player's points; 0 when the player has none there.
    public static int RankOf(string rankingId, UserRankingData data)
    {
        if (string.IsNullOrEmpty(rankingId) || data.RankingId != rankingId || data.Point <= 0) return 0;
        var json = XrpcServer.Ranking(rankingId);
        var ranking = json == null ? null : JsonConvert.DeserializeObject<PlayScoreRanking>(json);
        // Ties share a place: with scores 900, 700, 700 and 700 points, one record is above,
        // giving 2. This never reads or changes OpenRanking.
        return 1 + (ranking?.Ranking.Count(r => r.Score > data.Point) ?? 0);
    }
}
