/*
 * Draws the ground warning for one slash. Init lays a row of ground pieces along local z to cover
 * the skill distance, and Activate places and turns the row. renewPosition follows a moving
 * position while easing turns over 0.05 seconds. Before Fire, a Player-tagged collider entering or
 * leaving the trigger switches the row between Normal and PlayerInRange; Fire sets
 * JustBeforeEffect and freezes that switching. Every state change is pushed to all ground pieces,
 * and Finish lets each piece switch itself off.
 */
using UnityEngine;
using static ChaseGame.GameConstants;

/// <summary>
/// 向きと距離変化のみに対応したが、生成時に攻撃することを前提にしている
/// </summary>
public class KurehaIssenOmen : MonoBehaviour
{
    [SerializeField]
    private KurehaIssenOmenGround KurehaIssenOmenGroundPrefab = default;
    private KurehaIssenOmenGround[] KurehaIssenOmenGroundObjs;
    [SerializeField]
    private ParticleSystem[] particleSystems = default;
    /// <summary>
    /// While true, trigger events no longer change the state, and Deactivate hides the row without
    /// being forced.
    /// </summary>
    private bool isFire = true;
    private KurehaIssenOmenState currentOmenState;

    private const float LightAngleChangeTime = 0.05f;
    private float prevLightAngle;
    private float currentLightAngle;
    private float targetLightAngle;
    private float changeAngleTime;

    public void Init(float skillDistance)
    {
        this.currentOmenState = KurehaIssenOmenState.Normal;
        // One piece per Depth of distance, rounded up. For example, a distance of 10 gives
        // ceil(6.67) = 7 pieces at z = 1, 2.5, 4 and so on up to 10.
        int count = Mathf.CeilToInt(skillDistance / KurehaIssenOmenGround.Depth);
        this.KurehaIssenOmenGroundObjs = new KurehaIssenOmenGround[count];
        for (int i = 0; i < this.KurehaIssenOmenGroundObjs.Length; i++)
        {
            KurehaIssenOmenGround manager = Instantiate(this.KurehaIssenOmenGroundPrefab, this.transform);
            Vector3 localPos = manager.transform.localPosition;
            localPos.z = i * KurehaIssenOmenGround.Depth + 1.0f;
            manager.transform.localPosition = localPos;
            manager.gameObject.SetActive(false);
            this.KurehaIssenOmenGroundObjs[i] = manager;
        }

        // The ground pieces are not disabled here; Finish is pushed to them, and each one turns
        // itself off in AnimationEnd.
        this.SetObjectsActive(false);
    }

    public void Activate(Vector3 actPos, float angle)
    {
        this.isFire = false;
        this.SetObjectsActive(false);
        this.transform.position = actPos;
        // All three angles are made equal, so renewPosition does no easing until a different angle
        // arrives.
        this.prevLightAngle = angle;
        this.currentLightAngle = angle;
        this.targetLightAngle = angle;
        Vector3 localEuler = this.transform.localEulerAngles;
        localEuler.y = angle;
        this.transform.localEulerAngles = localEuler;

        this.currentOmenState = KurehaIssenOmenState.Normal;
        this.SetObjectsActive(true);
        foreach (var parts in this.KurehaIssenOmenGroundObjs)
        {
            parts.renewLightIntensity(this.currentOmenState);
        }

    }

    public void Deactivate(bool isForce = false)
    {
        if (this.isFire || isForce)
        {
            this.SetObjectsActive(false);
        }
    }

    public void renewPosition(Vector3 pos, float angle)
    {
        if (this.transform.position != pos)
        {
            this.transform.position = pos;
        }

        if (this.targetLightAngle != angle)
        {
            this.targetLightAngle = angle;
            // A new target eases from the current angle, even in the middle of a turn.
            this.prevLightAngle = this.currentLightAngle;
            this.changeAngleTime = 0.0f;
        }

        if (this.targetLightAngle == this.prevLightAngle)
        {
            return;
        }

        this.changeAngleTime += Time.deltaTime;
        // LerpAngle clamps the fraction to 1 and takes the short way round. With prev 0, target 90
        // and 0.025 s elapsed the angle is 45, and after 0.05 s it stays at 90.
        this.currentLightAngle = Mathf.LerpAngle(this.prevLightAngle, this.targetLightAngle, this.changeAngleTime / LightAngleChangeTime);
        Vector3 rot = this.transform.localEulerAngles;
        rot.y = this.currentLightAngle;
        this.transform.localEulerAngles = rot;
    }

    public void RenewIntensity()
    {
        foreach(var parts in this.KurehaIssenOmenGroundObjs) {
            parts.renewLightIntensity(this.currentOmenState);
        }
    }


    public void SetTargetIntensity(KurehaIssenOmenState state)
    {
        this.currentOmenState = state;
        this.RenewIntensity();
    }

    /// <summary>
    /// 発射したらシーンが変わるか、終了時刻が過ぎるまでは描画を継続する。
    /// </summary>
    public void Fire()
    {
        this.isFire = true;
        this.SetTargetIntensity(KurehaIssenOmenState.JustBeforeEffect);
    }

    private void SetObjectsActive(bool isActive) {
        if (isActive) {
            // The pieces are switched on here but are switched off only by their own animation
            // end.
            for (var i=0;i<this.KurehaIssenOmenGroundObjs.Length;i++) {
                KurehaIssenOmenGroundObjs[i].gameObject.SetActive(isActive);
            }
        }
        this.SetTargetIntensity(isActive ? KurehaIssenOmenState.Normal : KurehaIssenOmenState.Finish);
        foreach (var effect in this.particleSystems) {
            var emission = effect.emission;
            emission.enabled = isActive;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (!this.isFire && this.currentOmenState == KurehaIssenOmenState.Normal) {
                this.SetTargetIntensity(KurehaIssenOmenState.PlayerInRange);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            if (!this.isFire && this.currentOmenState == KurehaIssenOmenState.PlayerInRange)
            {
                this.SetTargetIntensity(KurehaIssenOmenState.Normal);
            }
        }
    }
}
