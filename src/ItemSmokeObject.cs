/*
 * A pooled smoke effect that a manager places and times. Activate moves it to a spawn pose, starts
 * its particles, its CPU collider and a sound, and gives it a 3-second life. PastTime counts that
 * life down and stops at zero, and Deactivate stops every effect and clears the life. Awake leaves
 * the particles off so pooled copies start hidden.
 */
using UnityEngine;
/// <summary>
/// アイテム煙オブジェ
/// </summary>
public class ItemSmokeObject : MonoBehaviour, IBattleItemObject
{
    /// <summary>煙のパーティクル</summary>
    [SerializeField]
    ParticleSystem bootParticle = default;
    /// <summary>煙のパーティクル</summary>
    [SerializeField]
    ParticleSystem smokeParticle1 = default;
    /// <summary>煙のパーティクル</summary>
    [SerializeField]
    ParticleSystem smokeParticle2 = default;
    /// <summary>煙の当たり判定</summary>
    [SerializeField]
    Collider colliderForCpu = default;

    /// <summary>オブジェクトの生存時間</summary>
    const float MAX_LIFE_TIME = 3.0f;
    /// <summary>オブジェクトの生存時間</summary>
    float lifeTime = default;

    /// <summary>オブジェクトの生存時間</summary>
    public float LifeTime => lifeTime;
    /// <summary>アクティブ状態</summary>
    public bool IsActive { get; private set; } = default;
    /// <summary>オブジェクトの親のid</summary>
    public int Id { get; private set; } = default;

    /// <summary>初期化</summary>
    public void Init(int id)
    {
        // The manager passes the slot index here and later finds this object by that Id.
        Id = id;
    }

    /// <summary>破棄</summary>
    public void Dispose()
    {

    }

    /// <summary>アクティブにする</summary>
    public void Activate(Vector3 spawnPosition, Vector3 spawnAngle)
    {
        lifeTime = MAX_LIFE_TIME;
        colliderForCpu.gameObject.SetActive(true);
        gameObject.transform.position = spawnPosition;
        gameObject.transform.eulerAngles = spawnAngle;
        bootParticle.gameObject.SetActive(true);
        // Emission modules are structs taken from the particle system, and setting enabled on the
        // local copy still updates the system, which is why a local is used.
        var em1 = smokeParticle1.emission;
        em1.enabled = true;
        var em2 = smokeParticle2.emission;
        em2.enabled = true;
        UJKAudio.Play3DSfx("SFX_BTL_SMOKE1", gameObject);
        IsActive = true;
    }

    /// <summary>非アクティブにする</summary>
    public void Deactivate()
    {
        colliderForCpu.gameObject.SetActive(false);
        bootParticle.gameObject.SetActive(false);
        var em1 = smokeParticle1.emission;
        em1.enabled = false;
        var em2 = smokeParticle2.emission;
        em2.enabled = false;
        // Zero life together with IsActive false marks the slot as free for reuse.
        lifeTime = 0;
        IsActive = false;
    }

    /// <summary>時間を進める</summary>
    public float PastTime(float dt)
    {
        lifeTime -= dt;
        // The result is clamped, so 0.01 minus 0.02 returns 0, and the manager treats that as
        // expiry.
        if (lifeTime < 0)
        {
            lifeTime = 0;
        }
        return lifeTime;
    }

    /// <summary>Awake</summary>
    void Awake()
    {
        bootParticle.gameObject.SetActive(false);
        var em1 = smokeParticle1.emission;
        em1.enabled = false;
        var em2 = smokeParticle2.emission;
        em2.enabled = false;
    }
}
