/*
 * A plain holder for one frame's state numbers, emote, velocity, rotation, run and height.
 * SetUpdateResult overwrites all of them together, while AppliedPosition is set separately.
 */
using UnityEngine;

// The per-frame result of a player's movement and animation state, as sent and applied in snapshots.
public class BattlePlayerUnitResult
{
    public int stateNumber;
    public int stateSequenceNumber;
    public int emoteId;
    public Vector3 velocity;
    /// <summary>
    /// Starts at identity rather than the all-zero quaternion, which is not a valid rotation.
    /// </summary>
    public Quaternion rotation = Quaternion.identity;
    public float run;
    public float height = 1f;

    public bool IsPhysicsInvalid { get; set; }
    public Vector3 AppliedPosition { get; set; }

    public void SetUpdateResult(int stateNumber, int stateSequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run, float height, bool isPhysicsInvalid)
    {
        this.stateNumber = stateNumber;
        this.stateSequenceNumber = stateSequenceNumber;
        this.emoteId = emoteId;
        this.velocity = velocity;
        this.rotation = rotation;
        this.run = run;
        this.height = height;
        IsPhysicsInvalid = isPhysicsInvalid;
    }
}
