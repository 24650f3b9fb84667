using System;
using ChaseGame;

// The player's animation state machine as the game reads it: current state, its sequence number and changes.
public class PlayerStateBehaviour
{
    public class StateOutput
    {
        public int animationState;
    }

    public class StateShareData
    {
        public GameConstants.GimmickMotionType gimmickMotion;
    }

    public StateOutput Output { get; } = new StateOutput();
    public StateShareData ShareData { get; } = new StateShareData();
    public Action<int, int> OnChangeState { get; set; }
    public int CurrentHash => Output.animationState;
    public int SequenceNo { get; private set; }

    public void ChangeState(int hash)
    {
        int prev = Output.animationState;
        if (prev == hash) return;
        Output.animationState = hash;
        SequenceNo++;
        OnChangeState?.Invoke(prev, hash);
    }
}
