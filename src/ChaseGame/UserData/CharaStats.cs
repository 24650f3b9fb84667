/*
 * Per-character play counters plus a list of medal tallies. Clone gives a copy whose medals can
 * change independently.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame.UserData
{
    public class CharaStats
    {
        public class Medal
        {
            public string id;
            public long count;
        }

        public int play;
        public int win;
        public int mvp;
        public int kill;
        public List<Medal> medal = new List<Medal>();

        public CharaStats Clone()
        {
            var copy = (CharaStats)MemberwiseClone();
            // MemberwiseClone shares the list reference, so the medal list is rebuilt with new
            // Medal objects.
            copy.medal = medal.Select(m => new Medal { id = m.id, count = m.count }).ToList();
            return copy;
        }
    }
}
