/*
 * A warp point parent with a settable id and its warp point Transforms.
 */
using UnityEngine;

public interface IWarpPointParent
{
    int Id { get; set; }
    Transform[] GetWarpPointMlapis();
}
