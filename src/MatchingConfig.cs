/*
 * Scene component holding the current match settings. Its static getters search the scene each
 * call and fall back to defaults (Local, "none", NONE) when no instance exists. A matching rank is
 * mapped to one of three matching types.
 */
using ChaseGame;
using ChaseGame.UserData;
using UnityEngine;

public class MatchingConfig : MonoBehaviour
{
    /// <summary>
    /// Normal, Burst, Beginner, Rare and Legend are aliases that share a value with the member
    /// before them, so they compare equal to it.
    /// </summary>
    public enum MatchingMode
    {
        Zenkoku,
        Normal = Zenkoku,
        Local,
        FixedLocal,
        Burst = FixedLocal,
        Sakasama,
        Practice,
        Pvp,
        Island,
        PC,
        EC,
    }

    public enum MatchingType
    {
        Free,
        Beginner = Free,
        LowerPower,
        Rare = LowerPower,
        HigherPower,
        Legend = HigherPower,
    }

    public MatchingMode Mode;
    public string MatchingGroup = "none";
    public string MatchNonce = "";
    public int MatchCount;
    public int BurstMatchPower;
    public GameConstants.MatchingRank BurstMatchRank;

    /// <summary>
    /// FindObjectOfType searches the scene on every access, and each getter reads this up to twice.
    /// </summary>
    static MatchingConfig Current => FindObjectOfType<MatchingConfig>();

    public static MatchingMode GetMatchingMode() => Current != null ? Current.Mode : MatchingMode.Local;

    public static string GetMatchingGroup() => Current != null ? Current.MatchingGroup : "none";

    public static GameConstants.MatchingRank GetBurstMatchRank() => Current != null ? Current.BurstMatchRank : GameConstants.MatchingRank.NONE;

    public static MatchingType GetMatchingType() => GetMatchingType(XrpcDataManager.Instance.UserPlay.MatchingRank);

    public static MatchingType GetMatchingType(GameConstants.MatchingRank rank)
    {
        // Ranks up to RANK_0003 give Free, those above it up to RANK_0009 give LowerPower, and any
        // higher rank gives HigherPower, by enum order.
        if (rank <= GameConstants.MatchingRank.RANK_0003)
        {
            return MatchingType.Free;
        }
        return rank <= GameConstants.MatchingRank.RANK_0009 ? MatchingType.LowerPower : MatchingType.HigherPower;
    }
}
