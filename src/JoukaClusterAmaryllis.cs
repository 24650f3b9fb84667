/*
 * Controls one cluster burst. Activate restarts a coroutine that waits, shows the effect and hit
 * collider, hides the collider after a short window and hides the effect 3 s later. Deactivate
 * hides both at once and stops the coroutine. ReplaceEffect places the burst on the local ground
 * plane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// マンジュシャゲクラスタをコントロールする
public class JoukaClusterAmaryllis : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem effectClusterAmaryllis;
    [SerializeField]
    private Collider hitCollider;

    private Coroutine coroutine = null;

    public void Start()
    {
        Deactivate();
    }

    /// <summary>
    /// With the defaults, the hitbox is live from 0 s to 0.15 s and the effect is shown until 3.15
    /// s.
    /// </summary>
    public void Activate(float waitTime = 0f, float enableHitBoxTime = 0.15f)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(coFinish(waitTime, enableHitBoxTime));
    }

    public void Deactivate()
    {
        effectClusterAmaryllis.gameObject.SetActive(false);
        hitCollider.gameObject.SetActive(false);
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    public void ReplaceEffect(Vector2 planePos)
    {
        Vector3 localPos = this.transform.localPosition;
        // The plane's x and y become local x and z, with height fixed at 0.
        localPos.x = planePos.x;
        localPos.y = 0;
        localPos.z = planePos.y;
        this.transform.localPosition = localPos;
    }

    IEnumerator coFinish(float waitTime, float enableHitBoxTime)
    {
        yield return new WaitForSeconds(waitTime);
        effectClusterAmaryllis.gameObject.SetActive(true);
        hitCollider.gameObject.SetActive(true);
        yield return new WaitForSeconds(enableHitBoxTime);
        hitCollider.gameObject.SetActive(false);
        yield return new WaitForSeconds(3f);
        effectClusterAmaryllis.gameObject.SetActive(false);
        coroutine = null;
    }
}
