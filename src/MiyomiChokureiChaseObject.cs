/*
 * Hides itself on Awake, shows on request, and when hidden plays an "END" animation before
 * deactivating. It raises events, passing itself, when a Player-tagged collider enters or leaves
 * its trigger. Showing cancels any pending hide coroutine, so a quick show after a hide keeps it
 * visible.
 */
using System;
using System.Collections;
using UnityEngine;

public class MiyomiChokureiChaseObject : MonoBehaviour
{
    Coroutine coroutine;

    public int id { get; set; }

    [SerializeField] Animator animator;

    public event Action<MiyomiChokureiChaseObject, Collider> OnPlayerEnter;
    public event Action<MiyomiChokureiChaseObject, Collider> OnPlayerExit;

    void Awake()
    {
        // Starts hidden until SetActive(true) is called.
        gameObject.SetActive(false);
    }

    public void SetActive(bool active)
    {
        if (active)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            gameObject?.SetActive(true);
        }
        else
        {
            // Only an active object can run the end coroutine, so one that is already hidden is
            // left alone.
            if (gameObject.activeSelf && !active)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
                coroutine = StartCoroutine(coPlayEnd());
            }
        }
    }

    public void PlayPreEffect()
    {
        animator?.SetTrigger("IN");
        animator?.ResetTrigger("END");
    }

    public IEnumerator coPlayEnd()
    {
        animator?.SetTrigger("END");
        animator?.ResetTrigger("IN");

        // This gives the animator time to enter the END state before its normalizedTime is read,
        // so the loop waits on that state.
        yield return new WaitForSeconds(0.1f);

        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }
        gameObject?.SetActive(false);
    }


    void OnTriggerEnter(Collider other)
    {
        // Other colliders raise no event.
        if (other.tag != "Player") return;
        CallbackUtil.InvokeSafety(OnPlayerEnter, this, other);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "Player") return;
        CallbackUtil.InvokeSafety(OnPlayerExit, this, other);
    }
}
