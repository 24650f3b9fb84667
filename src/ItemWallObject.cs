/*
 * A pooled, breakable wall with a 15-second life and one life point. Activate places it, enables
 * its two colliders, plays the IN animation and a sound, and refills the life point. Deactivate
 * plays OUT and starts a coroutine that turns the colliders off 0.3 seconds later, so the wall
 * keeps blocking while it animates away. Damage that empties the life point also zeroes lifeTime,
 * which the manager's tick then treats as expiry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム壁オブジェ
/// </summary>
public class ItemWallObject : MonoBehaviour, IBattleItemObject, IBreakableObject
{
    /// <summary>ヒットボックス</summary>
    [SerializeField]
    Collider hitCollider = default;
    /// <summary>攻撃で壊れるときに使うボックス</summary>
    [SerializeField]
    Collider destrucibleCollider = default;
    /// <summary>アニメーター</summary>
    [SerializeField]
    Animator animator = default;

    /// <summary>オブジェクトの最大生存時間</summary>
    const float MAX_LIFE_TIME = 15f;
    /// <summary>オブジェクトのライフポイント最大値</summary>
    const int LIFE_POINT_MAX = 1;
    /// <summary>EndLifeの時から、コライダーを消すまでの時間</summary>
    const float COLLIDER_END_LIFE_TIME = 0.3f;

    /// <summary>オブジェクトの生存時間、カウントダウン</summary>
    float lifeTime = default;

    /// <summary>EndLifeのコルーチン</summary>
    Coroutine coroutine = null;

    /// <summary>オブジェクトの生存時間</summary>
    public float LifeTime => lifeTime;
    /// <summary>アクティブ状態</summary>
    public bool IsActive { get; private set; } = default;
    /// <summary>オブジェクトの親のid</summary>
    public int Id { get; private set; } = default;
    /// <summary>ライフポイント</summary>
    public int LifePoint { get; private set; } = default;

    /// <summary>初期化</summary>
    public void Init(int id)
    {
        Id = id;
    }

    /// <summary>破棄</summary>
    public void Dispose()
    {

    }

    /// <summary>アクティブにする</summary>
    public void Activate(Vector3 spawnPosition, Vector3 spawnAngle)
    {
        // A pending collider shutdown from an earlier Deactivate is stopped here, otherwise it
        // would switch off the colliders of this new activation.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        gameObject.transform.position = spawnPosition;
        gameObject.transform.eulerAngles = spawnAngle;
        lifeTime = MAX_LIFE_TIME;
        IsActive = true;
        ResetDamage();
        hitCollider.gameObject.SetActive(true);
        destrucibleCollider.gameObject.SetActive(true);
        // The opposite trigger is reset so that a queued OUT cannot follow this IN.
        animator?.SetTrigger("IN");
        animator?.ResetTrigger("OUT");
        UJKAudio.Play3DSfx("SFX_BTL_WALL1", gameObject);
    }

    /// <summary>非アクティブにする</summary>
    public void Deactivate()
    {
        // An already inactive wall returns here, so repeated calls don't replay OUT or the sound.
        if (!IsActive) return;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        animator?.SetTrigger("OUT");
        animator?.ResetTrigger("IN");
        UJKAudio.Play3DSfx("SFX_BTL_WALL3", gameObject);
        coroutine = StartCoroutine(coPastTimeOnEnd());
        IsActive = false;
        lifeTime = 0;
    }

    /// <summary>OUTアニメーションで使う遅延</summary>
    IEnumerator coPastTimeOnEnd()
    {
        yield return new WaitForSeconds(COLLIDER_END_LIFE_TIME);
        hitCollider.gameObject.SetActive(false);
        destrucibleCollider.gameObject.SetActive(false);
        // Clearing the handle tells Activate and Deactivate that there is no shutdown left to
        // stop.
        coroutine = null;
    }

    /// <summary>時間を進める</summary>
    public float PastTime(float dt)
    {
        lifeTime -= dt;
        if (lifeTime < 0)
        {
            lifeTime = 0;
        }
        return lifeTime;
    }

    /// <summary>Awake</summary>
    void Awake()
    {
        // The colliders start off, so a pooled wall blocks nothing until it is activated.
        hitCollider.gameObject.SetActive(false);
        destrucibleCollider.gameObject.SetActive(false);
    }

    /// <summary>ダメージをリセット</summary>
    public void ResetDamage()
    {
        LifePoint = LIFE_POINT_MAX;
    }

    /// <summary>ダメージを与える</summary>
    public void Damage(int damagePoint)
    {
        LifePoint -= damagePoint;
        // With one life point, any damage of 1 or more ends the wall's life; for example, 1 minus
        // 3 is clamped to 0 and lifeTime becomes 0.
        if (LifePoint <= 0)
        {
            LifePoint = 0;
            lifeTime = 0;
        }
        UJKAudio.Play3DSfx("SFX_BTL_WALL2", gameObject);
    }

    /// <summary>ダメージを回復</summary>
    public void Repair(int repairPoint)
    {
        LifePoint = Mathf.Clamp(LifePoint, 0, LIFE_POINT_MAX);
    }
}
