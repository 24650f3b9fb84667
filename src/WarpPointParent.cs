using System.Collections.Generic;
using UnityEngine;

// A pair (or more) of warp points: entering one sends the player to another of the same parent.
public class WarpPointParent : MonoBehaviour, IWarpPointParent
{
    private Transform[] warpPoints = new Transform[0];

    public int Id { get; set; }

    public void SetWarpPointMlapis()
    {
        var list = new List<Transform>();
        foreach (Transform child in transform) list.Add(child);
        warpPoints = list.ToArray();
    }

    public Transform[] GetWarpPointMlapis() => warpPoints;
}
