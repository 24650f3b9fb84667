/*
 * Runs one pooled thrown projectile. Activate places it with a flat heading, launches its
 * rigidbody at a fixed speed, plays a sound and starts CoMove. CoMove waits a frame and shows the
 * projectile and its hit collider. It then lets the projectile fly for up to durationTime seconds
 * or until a trigger sets isFinish, shows the hit effect, waits another durationTime and calls
 * Deactivate. OnTriggerEnter reports player hits through OnTriggerEnterPlayer. Init must run
 * before Activate, since it supplies the data stores and the contact list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ChaseGame;
using ChaseGame.GameMain;
using UnityEngine.UI;

// 桜餅投擲スキル
public class ThrowSakuraMochi : MonoBehaviour, ISkillEffectArea
{
    #region フィールド

    [SerializeField]
    private GameObject sakuraMochi;

    [SerializeField]
    private ParticleSystem hitParticle;

    [SerializeField]
    private Collider hitCollider;

    [SerializeField]
    private Collider objCollider;

    [SerializeField] 
    private Rigidbody rigid;
    
    /// <summary>
    /// -1 marks a projectile owned by no player, and Deactivate restores it.
    /// </summary>
    private const int NonPlayerEntryNumber = -1;

    private const string ACTIVATE_SFX_NAME = "SFX_BTL_SKILL3";
    private const string DEACTIVATE_SFX_NAME = "SFX_BTL_DAMAGE1";

    /// <summary>
    /// Launch speed, applied as an instant velocity change. durationTime is the length of both the
    /// flight phase and the hit-effect phase.
    /// </summary>
    private const float Speed = 15f;
    private const float durationTime = 1f;

    private IGameMainDataStores gameMainDataStores;
    private Coroutine flowCoroutine;

    // スキルエリアに入ってきたプレイヤーのコライダー達
    private List<Collider> touchPlayerColliderList;

    /// <summary>
    /// Shared stop flag. Triggers, DeactivateCollider and Deactivate set it, CoMove polls it, and
    /// Activate clears it.
    /// </summary>
    private bool isFinish;
    #endregion

    #region スキルエリア共通処理

    /// <summary>プレイヤーがスキルエリアに触れた時に発火するイベント</summary>
    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    /// <summary>プレイヤーがスキルエリアから離れた時に発火するイベント </summary>
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    public int Id { get; private set; }

    public Transform Transform
    {
        get
        {
            return this.transform;
        }
    }
    #endregion

    #region ISkillEffectArea

    public GameConstants.SkillType SkillType { get; } = GameConstants.SkillType.TsubakiInvite;

    public GameConstants.AreaEffectType EffectType { get; } = GameConstants.AreaEffectType.float1;

    public Vector3 EffectValues { get; } = new Vector3(1f, 0f, 0f);

    public int ActivatePlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;

    #endregion

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        // 当たっているプレイヤーのリストを生成(ONにされる以前に当たったプレイヤーが認識されないようにするため、ここ（ＯＮになる前）につくる)
        touchPlayerColliderList = new List<Collider>();
        
    }

    private void OnDisable()
    {
        // 触れているプレイヤーのリストを初期化
        if (touchPlayerColliderList != null)
        {
            touchPlayerColliderList.Clear();
        }
    }

    #region ISkillEffectArea メソッド

    public void Activate(int id, int actEntryNumber, Vector3 spawnPosition, Vector3 spawnDirection)
    {
        isFinish = false;
        gameObject.SetActive(true);
        Id = id;
        ActivatePlayerEntryNumber = actEntryNumber;
        transform.position = spawnPosition;
        // Only yaw is kept: the x and z Euler angles are zeroed, so a direction tilted up or down
        // still leaves the object level.
        var rotate = Quaternion.FromToRotation(Vector3.forward, spawnDirection);
        transform.rotation = rotate;
        var angles = transform.eulerAngles;
        angles.x = 0;
        angles.z = 0;
        transform.eulerAngles = angles;
        // Turns physics back on after a kinematic stop. Velocity was zeroed then, so any non-zero
        // direction ends up moving at 15 units per second.
        rigid.isKinematic = false;
        rigid.AddForce(spawnDirection.normalized * Speed, ForceMode.VelocityChange);

        //有効、無効の切り分け
        Hide();
        objCollider.gameObject.SetActive(true);
        // The caster hears a 2D sound, and other players hear it positioned at the projectile.
        if (actEntryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            SingletonBehaviour<UJKAudio>.Instance.playSfx(ACTIVATE_SFX_NAME);
        }
        else
        {
            SingletonBehaviour<UJKAudio>.Instance.play3DSfx(ACTIVATE_SFX_NAME, this.gameObject);
        }
        // A reused projectile's old flow is stopped first, so two coroutines never drive the same
        // object.
        if(flowCoroutine != null)
        {
            StopCoroutine(flowCoroutine);
        }
        flowCoroutine = StartCoroutine(CoMove(durationTime));
    }

    public void Deactivate()
    {
        rigid.isKinematic = true;
        rigid.velocity = Vector3.zero;
        if (flowCoroutine != null)
        {
            StopCoroutine(flowCoroutine);
            flowCoroutine = null;
        }
        isFinish = true;
        Hide();
        gameObject.SetActive(false);
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
    }

    private void ActivateObj()
    {
        sakuraMochi.SetActive(true);
        hitCollider.gameObject.SetActive(true);
    }

    /// <summary>
    /// Impact phase: stops the body, hides the projectile and both colliders, shows hitParticle and
    /// plays the impact sound. CoMove calls it when the flight ends.
    /// </summary>
    public void DeactivateCollider()
    {
        rigid.isKinematic = true;
        rigid.velocity = Vector3.zero;
        sakuraMochi.SetActive(false);
        hitCollider.gameObject.SetActive(false);
        objCollider.gameObject.SetActive(false);
        hitParticle.gameObject.SetActive(true);
        SingletonBehaviour<UJKAudio>.Instance.play3DSfx(DEACTIVATE_SFX_NAME, this.gameObject);
        isFinish = true;
    }

    private void Hide()
    {
        // 全部切る（ENABLEは切らない、別途切る）
        sakuraMochi.SetActive(false);
        hitCollider.gameObject.SetActive(false);
        hitParticle.gameObject.SetActive(false);
        objCollider.gameObject.SetActive(false);
    }
    #endregion
    
    #region コルーチン

    private IEnumerator<YieldInstruction> CoMove(float duration)
    {
        // Showing the projectile is delayed by one frame after Activate.
        yield return null;
        ActivateObj();
        var leftTime = duration;
        // Both the timeout and any trigger that sets isFinish lead into the impact phase.
        while (!isFinish && leftTime > 0f)
        {
            leftTime -= Time.deltaTime;

            yield return null;
        }

        DeactivateCollider();

        yield return new WaitForSeconds(durationTime);
        
        Deactivate();
        // Deactivate has already cleared this field; it is set again here after the coroutine
        // finishes.
        flowCoroutine = null;
    }
    #endregion

    

    #region Unity コールバック

    /// <summary>障害物に当たった場合の処理</summary>
    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
        //プレイヤーと当たった場合
        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerEnterPlayer?.Invoke(this, other);

            // プレイヤーが当たっているリストに追加する
            touchPlayerColliderList.Add(other);
            // Every player hit ends the flight. The collider stays in touchPlayerColliderList
            // until OnDisable clears it.
            isFinish = true;
        }
        else if (other.gameObject.layer == 9)
        {
            // プレイヤー以外(NPC, 障害物)の場合、
            // 障害物に当たってプレイヤーにはヒットしていない場合は消す
            var attr = StageObjectAttribute.FindStageObjectAttribute(other.gameObject);
            // Only layer 9 reaches this branch. The flight ends when the object has a stage
            // attribute whose type is not HIT_ALWAYS. With no attribute, or with HIT_ALWAYS,
            // isFinish is set false, so the projectile keeps flying.
            isFinish = attr != null && attr.type != StageObjectType.HIT_ALWAYS;
        }
    }
    #endregion
}
