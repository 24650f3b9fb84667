/*
 * Drives one displayed bingo number. It picks the number's sprite from a 1-based list and fires
 * triggers on two animators: one for the number and one for its effect. Callers set the number
 * first, then start a cover animation or skip it to its end. Both animators are also handed out
 * for direct use.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class BingoNumberObjController : MonoBehaviour
{
    [SerializeField]
	private Image m_NumberImage = null;
    [SerializeField]
    private Animator m_NumberAnimator = null;
    [SerializeField]
    private Animator m_NumberEfectAnimator = null;
    [SerializeField]
    private List<Sprite> m_NumberSprites = null;

    /// <summary>
    /// Stays -1 until SetNumberImg accepts a positive number.
    /// </summary>
    int m_Number = -1;

    public int Number { get { return m_Number; } }

    public void SetNumberImg(int number)
    {
        if (number > 0 && m_NumberImage != null)
        {
            m_Number = number;
            // The sprite list is 1-based, so number 5 uses m_NumberSprites[4]. Zero or negative
            // input, or a missing image, leaves both the sprite and Number unchanged.
            m_NumberImage.sprite = m_NumberSprites[number - 1];
        }
    }

    public void StartCoverAnim(string triggerName)
    {
        if (m_NumberAnimator != null)
        {
            m_NumberAnimator.SetTrigger(triggerName);
        }
    }

    public IEnumerator OpenedCoverAnim(string triggerName)
    {
        if (m_NumberAnimator != null)
        {
            m_NumberAnimator.SetTrigger(triggerName);
            // Waits one frame so the animator can act on the trigger. It then replays the current
            // state at normalized time 1, which jumps straight to that animation's final pose.
            yield return null;
            m_NumberAnimator.Play(m_NumberAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 1);
        }
    }

    public void StartEfectAnim(string triggerName)
    {
        if (m_NumberEfectAnimator != null)
        {
            m_NumberEfectAnimator.SetTrigger(triggerName);
        }
    }

    public Animator GetNumberAnimator()
    {
        return m_NumberAnimator;
    }

	public Animator GetEfectAnimator()
	{
		return m_NumberEfectAnimator;
	}
}
