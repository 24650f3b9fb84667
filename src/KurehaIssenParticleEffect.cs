/*
 * Places a slash's particles on the ground. Activate hides them and starts a coroutine that lifts
 * the object, waits one frame, casts a ray down and settles on the nearest Building hit. The
 * particles come back on only when such a hit exists; Deactivate stops emission and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一閃
/// </summary>
public class KurehaIssenParticleEffect : MonoBehaviour
{
    [SerializeField]
    private List<ParticleSystem> particleSystems = default;

    private const float HightOffset = 5f;
    private const float HIT_BOX_HIGHT_PADDING = -0.05f;
    private Coroutine coroutine;

    public void Activate()
    {
        foreach (ParticleSystem system in this.particleSystems)
        {
            var emission = system.emission;
            emission.enabled = false;
            system.gameObject.SetActive(false);
        }

        this.coroutine = StartCoroutine(this.coMoveParticle());
    }

    public void Deactivate()
    {
        foreach (ParticleSystem system in this.particleSystems)
        {
            var emission = system.emission;
            emission.enabled = false;
        }
        if (this.coroutine != null)
        {
            base.StopCoroutine(this.coroutine);
            this.coroutine = null;
        }
    }

    private IEnumerator coMoveParticle()
    {
        // 初期化
        Vector3 tmpPos = this.gameObject.transform.localPosition;
        // Raises the object 5 units above its local origin, and the downward ray starts from this
        // raised point.
        tmpPos.y = HightOffset;
        this.gameObject.transform.localPosition = tmpPos;
        bool isOnGround = false;

        yield return null;

        RaycastHit[] hits = Physics.RaycastAll(this.transform.position, Vector3.down, 15.0f);//真下にレイ →当たった地面か壁を判定する
        float distance = float.MaxValue;

        if (hits.Length != 0)
        {
            foreach (RaycastHit hit in hits)
            {
                StageObjectAttribute stage = StageObjectAttribute.FindStageObjectAttribute(hit.collider.gameObject);

                if (stage != null && stage.type == StageObjectType.Building)//地面だったら
                {
                    // Keeps the nearest Building hit, since RaycastAll returns its hits in no set
                    // order.
                    if (distance > hit.distance)
                    {
                        distance = hit.distance;
                    }
                    isOnGround = true;
                }
            }

            //地面だったら
            if (isOnGround)
            {
                // Drops by the hit distance plus the padding; a hit 5 units below gives y = 5 - 5
                // - 0.05 = -0.05.
                tmpPos.y -= distance;
                tmpPos.y += HIT_BOX_HIGHT_PADDING;
                this.gameObject.transform.localPosition = tmpPos;
            }
        }

        foreach (ParticleSystem system in this.particleSystems)
        {
            var emission = system.emission;
            // With no Building hit, or no hit at all, every particle system stays off.
            emission.enabled = isOnGround;
            system.gameObject.SetActive(isOnGround);
        }
    }
}
