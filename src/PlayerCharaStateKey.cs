/*
 * Animator state hashes computed once from the state names, compared with values such as
 * PlayerStateBehaviour.CurrentHash and passed to its ChangeState.
 */
using UnityEngine;

public static class PlayerCharaStateKey
{
    public static readonly int STATE_HASH_IDLE = Animator.StringToHash("Idle");
    public static readonly int STATE_HASH_JUMP = Animator.StringToHash("Jump");
    public static readonly int STATE_HASH_HIJUMP = Animator.StringToHash("HiJump");
    public static readonly int STATE_HASH_BIGJUMP = Animator.StringToHash("BigJump");
    public static readonly int STATE_HASH_DOWN = Animator.StringToHash("Down");
    public static readonly int STATE_HASH_SLIDING = Animator.StringToHash("Sliding");
    public static readonly int STATE_HASH_STUN = Animator.StringToHash("Stun");
    public static readonly int STATE_HASH_UNIQUESKILL006START = Animator.StringToHash("UniqueSkill006Start");
    public static readonly int STATE_HASH_UNIQUESKILL006FIRE = Animator.StringToHash("UniqueSkill006Fire");
}
