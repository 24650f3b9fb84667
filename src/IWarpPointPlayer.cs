/*
 * A player's warp state (NONE, STAY, SUCCESS, FAILED) and position, both settable.
 */
using UnityEngine;

public interface IWarpPointPlayer
{
    enum State
    {
        NONE,
        STAY,
        SUCCESS,
        FAILED,
    }

    State WarpState { get; set; }
    Vector3 Position { get; set; }
}
