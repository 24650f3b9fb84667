/*
 * Plays the coin toss animation, firing the "oni" trigger for the Oni role and the "hito" trigger
 * for any other role.
 */
using UnityEngine;
using ChaseGame;

public class MatchingPresenterCointoss : MonoBehaviour
{
    //--------- SerializeField ---------
    [SerializeField] private Animator FCointossAnimator;

    //--------- original methods ---------
    public void PlayCointoss(GameConstants.Role role)
    {
        if (role == GameConstants.Role.Oni)
        {
            FCointossAnimator.SetTrigger("oni");
        }
        else
        {
            FCointossAnimator.SetTrigger("hito");
        }
    }
}
