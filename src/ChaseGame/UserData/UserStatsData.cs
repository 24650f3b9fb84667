/*
 * Counts plays, wins, MVPs, kills and medals per character id. AddPlay makes a record on a
 * character's first play and adds to it after that; GetAchievementByCharacter gives a copy, or an
 * empty record for a character never played.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class UserStatsData
    {
        public Dictionary<int, CharaStats> Characters = new Dictionary<int, CharaStats>();

        // A copy, so a value read before a play can be compared with one read after it.
        public CharaStats GetAchievementByCharacter(int charaId) => Characters.TryGetValue(charaId, out var s) ? s.Clone() : new CharaStats();

        public void AddPlay(GameConstants.Mode mode, object stageId, int charaId, GameConstants.WINTYPE winType, string[] medals, bool isMvp, int killCount, params object[] counts)
        {
            if (!Characters.TryGetValue(charaId, out var s)) s = Characters[charaId] = new CharaStats();
            s.play++;
            if (winType == GameConstants.WINTYPE.WIN) s.win++;
            if (isMvp) s.mvp++;
            s.kill += killCount;
            // A null medal array counts as no medals; a medal id listed twice in one call adds 2
            // to its single entry.
            foreach (var id in medals ?? new string[0])
            {
                var m = s.medal.Find(x => x.id == id);
                if (m == null) s.medal.Add(m = new CharaStats.Medal { id = id });
                m.count++;
            }
        }
    }
}
