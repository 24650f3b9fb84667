/*
 * Inputs for mode select: card entry, past mode choices, present receipts, battle count, continue
 * state, birthdays and league data. The ModeSelectOption values are distinct powers of two from 1
 * to 32, so they can be combined bitwise and none of them is 0.
 */
using System.Collections.Generic;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame
{
  public enum ModeSelectOption
  {
    Local = 1,
    Zenkoku = 2,
    Tutorial = 4,
    Shop = 8,
    Sakasama = 16,
    Practice = 32,
  }

  public interface IModeSelectParameter
  {
    bool IsCardEntry { get; }
    IEnumerable<ModeSelectOption> History { get; }
    IEnumerable<UserReceiptData> PresentReceipts { get; }
    int PlayBattleCount { get; }
    bool IsFirstAccessAfterContinue { get; }
    List<BirthdayDataParam> GetBirthday();

    /// <returns> リセット日かどうか, Floor指標 </returns>
    (bool IsLeagueRankReset, int LeagueId) IsLeagueRankReset();
    int LastPlayLeagueId();
    string GetLeagueTitle();
    GameConstants.MatchingRank GetMaxMatchingRank();
  }
}
