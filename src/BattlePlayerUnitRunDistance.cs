using UnityEngine;

// Distance run by a player in whole units (its unit keeps the exact total), plus the number of warps taken (warps do not add distance).
public class BattlePlayerUnitRunDistance
{
    private Vector3? lastPosition;

    public int Distance { get; set; }
    public int WarpCount { get; set; }

    // The way run on the ground since the last position; none across a warp.
    public float Add(Vector3 position, bool warped)
    {
        float length = 0f;
        if (warped) WarpCount++;
        else if (lastPosition.HasValue)
        {
            Vector3 d = position - lastPosition.Value;
            d.y = 0f;
            length = d.magnitude;
        }
        lastPosition = position;
        return length;
    }
}
