/*
 * Holds one ranking: its id, which Identifier exposes, a mode and its ordered records.
 */
using System.Collections.Generic;

public class PlayScoreRanking
{
    public class Record
    {
        public int Rank;
        public string Name = "";
        public int Character;
        public int Score;
    }

    public string ranking_id = "";
    public int ranking_mode;
    public List<Record> Ranking = new List<Record>();

    public string Identifier => ranking_id;
}
