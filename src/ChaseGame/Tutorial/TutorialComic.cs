/*
 * Advances a comic held in an Animator. After OnLoopWait is called, a Decision press or 5 seconds
 * of waiting fires the "next" trigger. OnEndComic ends the loop and hides the object.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame.Tutorial
{
	public class TutorialComic : MonoBehaviour
	{
		[SerializeField]
		private Animator m_comicAnimator;

		private bool m_waitInput;
		
		public bool IsFinish { get; private set; }

		private void Awake()
		{
		}

		// Start is called before the first frame update
		private void Start()
		{
			IsFinish = false;
			m_waitInput = false;

			StartCoroutine(CoMain());
		}

		private IEnumerator CoMain()
		{
			float m_count = 0f;
			while (!IsFinish)
			{
				// The timer runs only while waiting for input and stops at 5.
				if (m_waitInput && m_count < 5f)
					m_count += Time.deltaTime;
				
				if (m_count >= 5f || UJKIO.IsTrigger(BooleanInputType.Decision))
                {
					// A Decision press when no wait is pending is ignored. After each advance, the
					// wait flag and the timer are reset.
					if (m_waitInput)
					{
						m_comicAnimator.SetTrigger("next");
						m_waitInput = false;
						m_count = 0f;
					}
                }

				yield return null;
			}
		}

		public void OnLoopWait()
		{
			m_waitInput = true;
		}

		public void OnEndComic()
		{
			IsFinish = true;
			this.gameObject.SetActive(false);
		}
	}
}
