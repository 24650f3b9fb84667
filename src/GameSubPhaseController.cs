/*
 * Wraps the Animator that drives game sub-phases. Callers report state entries to StateEntered,
 * which records the phase and hash and forwards them to OnStateEnter. PhaseHash jumps the animator
 * to a given state, and SetParameter sets a bool parameter named after an enum value.
 */
using UnityEngine;

public class GameSubPhaseController : MonoBehaviour
{
    [SerializeField]
    private Animator FGameSubPhase;

    public GameMainPhaseDefine.Phase LastPhase
    {
        get;
        private set;
    }

    public int LastPhaseHash
    {
        get;
        private set;
    }

    /// <summary>
    /// 状態切り替え検知コールバック
    /// </summary>
    public System.Action<GameMainPhaseDefine.Phase, int> OnStateEnter
    {
        get;
        set;
    }

    private void Awake()
    {
    }

    private void OnDisable()
    {
        // Subscribers are dropped on disable and must be registered again after re-enabling.
        OnStateEnter = null;
    }

    public void StateEntered(GameMainPhaseDefine.Phase phase, int hash)
    {
        Debug.Log($"{this.GetType()} StateEntered {phase}");
        LastPhase = phase;
        LastPhaseHash = hash;
        OnStateEnter?.Invoke(phase, hash);
    }

    public void ReInvokeLastPhase()
    {
        // Sends the last recorded phase to the current subscribers; before any StateEntered call
        // this is the default phase with hash 0.
        StateEntered(LastPhase, LastPhaseHash);
    }

    public void PhaseHash(int hash)
    {
        // A hash of 0 is ignored.
        if (0 == hash)
        {
            return;
        }

        // Play restarts from normalized time 0 only when the state differs, so repeating the
        // current hash does not restart it.
        if (hash != FGameSubPhase.GetCurrentAnimatorStateInfo(0).fullPathHash)
        {
            Debug.Log($"{this.GetType()} {FGameSubPhase.GetCurrentAnimatorStateInfo(0).fullPathHash:x8} -> {hash:x8}");
            FGameSubPhase.Play(hash, 0, 0.0f);
        }
    }

    public void SetParameter(Parameters param)
    {
        Debug.Log($"{this.GetType()} {param}");
        // The parameter name is the enum member's name as written; it is only ever set to true
        // here.
        FGameSubPhase.SetBool(param.ToString(), true);
    }

    public enum Parameters
    {
        MatchMakeStartTrigger,
        toMatchTeamMaking,
        leaveMatchMake,

        enterEntryDemo,
        leaveEntryDemo,

        enterReady,

        RoleChangeIsStartTrigger,
        leaveRoleChangeEnter,
        leaveRoleChanging,
        leaveRoleChange,

        leaveOverTimeFinish,
        OverTime,
        SuddenDeath,

        BattleIsOver,
        BattleResult,
    }
}
