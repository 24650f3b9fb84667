/*
 * Plays the anniversary comment animation in one of three modes by firing an Animator trigger:
 * loop for all, yo_only for one character, idle to disable.
 */
using UnityEngine;


/// <summary>
/// 周年記念文字アニメーション
/// </summary>
public class CharacterSelectAnniversaryComment : MonoBehaviour
{
    [SerializeField] private Animator CommentAnimator;

    public enum DisplayMode
    {
        ALL,
        ONLY_YOCCHAN,
        DISABLE
    }

    void Awake()
    {
    }

    public void Display(DisplayMode mode)
    {
        // All three triggers are cleared first so only the chosen one is pending; a mode value
        // outside the enum leaves none set.
        CommentAnimator.ResetTrigger("idle");
        CommentAnimator.ResetTrigger("loop");
        CommentAnimator.ResetTrigger("yo_only");
        switch (mode)
        {
            case DisplayMode.ALL:
                CommentAnimator.SetTrigger("loop");
                break;
            case DisplayMode.ONLY_YOCCHAN:
                CommentAnimator.SetTrigger("yo_only");
                break;
            case DisplayMode.DISABLE:
                CommentAnimator.SetTrigger("idle");
                break;
            default:
                break;
        }
    }
}
