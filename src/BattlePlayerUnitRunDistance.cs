using UnityEngine;

// Distance run by a player in whole units, plus the number of warps taken (warps do not add distance).
public class BattlePlayerUnitRunDistance
{
    private Vector3? lastPosition;
    private float fraction;

    public int Distance { get; set; }
    public int WarpCount { get; set; }

    public void Add(Vector3 position, bool warped)
    {
        if (warped) { WarpCount++; lastPosition = position; return; }
        if (lastPosition.HasValue)
        {
            Vector3 d = position - lastPosition.Value;
            d.y = 0f;
            fraction += d.magnitude;
            int whole = Mathf.FloorToInt(fraction);
            Distance += whole;
            fraction -= whole;
        }
        lastPosition = position;
    }
}
