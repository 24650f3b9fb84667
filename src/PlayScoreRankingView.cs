/*
 * Play marks the view as playing and logs each record's rank, name and score. With no contents it
 * is still marked playing but logs nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayScoreRankingView : MonoBehaviour
{
    public IAssetPool<Sprite, int> CharacterPool { get; set; }
    public IEnumerable<PlayScoreRanking.Record> Contents { get; set; }
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
        // isPlaying is already true here, even with nothing to show.
        if (Contents == null)
        {
            return;
        }
        foreach (var record in Contents)
        {
            Debug.Log($"ranking {record.Rank} {record.Name} {record.Score}");
        }
    }
}
