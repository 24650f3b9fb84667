/*
 * Animator state behaviour that tells the GameSubPhaseController on the animator's GameObject when
 * a state is entered, passing the configured phase and the state's full path hash.
 */
using UnityEngine;

public class GameSubPhaseSMB : StateMachineBehaviour
{
    [SerializeField]
    private GameMainPhaseDefine.Phase Phase;
    GameSubPhaseController gameSubPhaseController;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Looked up on first entry and reused after that.
        if(gameSubPhaseController == null)
        {
            gameSubPhaseController = animator.GetComponent<GameSubPhaseController>();
        }
        Debug.Log($"{GetType()} OnStateEnter {Phase} {stateInfo.fullPathHash:x8} {layerIndex}");
        gameSubPhaseController.StateEntered(Phase, stateInfo.fullPathHash);
    }
}
