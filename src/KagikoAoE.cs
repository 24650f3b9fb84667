/*
 * Builds a 45° fan of hit boxes in rows in front of its origin, then raises and lowers each row in
 * turn so the attack sweeps outward. Init creates the boxes once and forwards their player hits.
 * Activate places and turns the fan and resets its lifetime. PastTime, called every frame by the
 * owner, counts the lifetime down and sets each row's height from the time elapsed. Row i stays up
 * from i × 0.12 s for 1 s, so row 4 drops exactly when the 1.48 s lifetime ends.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using ChaseGame;

public class KagikoAoE : MonoBehaviour, ISkillEffectArea
{
    /// <summary>
    /// Impact effect, hidden by Init and Deactivate and shown by Activate, moved by Init to the
    /// middle of the first row.
    /// </summary>
    [SerializeField] private GameObject impactParticleObj = null;

    //大きくなるのにかかる時間(なぜか変数名をACTIVATE_TIMEにできなかった)
    private const float EXPANDING_STATE_FINISH_TIME = 0f;
    //大きさを保ったままになる時間
    private const float WAIT_TIME = 1f;
    //縮んでいくのにかかる時間
    private const float SHRINKING_STATE_FINISH_TIME = 0f;

    /// <summary>
    /// Delay between rows rising, so row 4 starts 0.48 s after row 0.
    /// </summary>
    private const float INTERVAL_TIME = 0.12f;
    //活性化している時間も含む実行されてから消えるまでの時間
    private const float LIFE_TIME = 1.48f;

    //攻撃範囲
    private const float HIT_RANGE = 10f;
    //ヒットボックスの列の数
    private const int HIT_BOX_NUM = 5;
    //攻撃範囲の角度 度数法
    private const float ANGLER_RANGE = 45f;
    //弧度法version
    private const float ANGLER_RANGE_RADIAN = ANGLER_RANGE * Mathf.Deg2Rad;
    //当たり判定の間隔
    private const float PADDING = 0.05f;

    //サイズの倍率
    [SerializeField] float startSizeMultiplier = 1.5f;
    /// <summary>
    /// Passed to every box, which adds it once per row index to the particle start size.
    /// </summary>
    [SerializeField] float IncreaseSizePerDepthMultiplier = 0.4f;

    [SerializeField] private KagikoAoESingleCollider hitBoxPrefab = null;
    [SerializeField] private Transform soundSouceTransform = null;

    private System.Collections.Generic.List<KagikoAoESingleCollider> kagikoAoEHitBoxList;
    /// <summary>
    /// Stays at int.MinValue until Activate gives this area its slot index.
    /// </summary>
    private int id = int.MinValue;
    public int Id { get { return id; } }
    public float LeftTime { get; private set; } = 0f;
    public int ActivatePlayerEntryNumber { get; private set; }
    public ChaseGame.GameConstants.SkillType SkillType { get; } = ChaseGame.GameConstants.SkillType.Kageko;
    public GameConstants.AreaEffectType EffectType { get; }
    public Vector3 EffectValues { get; } = Vector3.zero;
    public Transform Transform => transform;

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    public void Init()
    {
        // Holds the tangent of half the spread, tan(22.5°) ≈ 0.414, not an angle; the fan's width
        // at depth d is 2 × d × this value.
        float angleHarfRadian = Mathf.Tan(ANGLER_RANGE_RADIAN / 2f);
        // Depth of one row: 10 / 5 = 2 units.
        float box_width = HIT_RANGE / HIT_BOX_NUM;
        // The box counts cancel, so this is the fan's width at the end of row 0: 2 × 2 × 0.414 ≈
        // 1.657.
        float max_circle_length = 2 * box_width * HIT_BOX_NUM * angleHarfRadian / HIT_BOX_NUM;
        impactParticleObj.SetActive(false);

        kagikoAoEHitBoxList = new System.Collections.Generic.List<KagikoAoESingleCollider>();

        for (int i = 0; i < HIT_BOX_NUM; i++)
        {
            // The ratio reduces to i + 1 before the ceiling, so rows 0 to 4 get 1 to 5 boxes, 15
            // in all.
            int box_num = Mathf.CeilToInt(2 * box_width * (i + 1) * angleHarfRadian / max_circle_length);
            // Fan width at the far edge of row i, from 1.657 for row 0 up to 8.28 for row 4.
            float max_range_width = 2 * box_width * (i + 1) * angleHarfRadian;
            float hit_box_padded_width = max_range_width / box_num;

            for (int j = 0; j < box_num; j++)
            {

                KagikoAoESingleCollider singleCollider = Instantiate(hitBoxPrefab, transform);
                Vector3 pos = Vector3.zero;
                Vector3 scale = Vector3.zero;
                // Each box is 0.05 narrower and shallower than its cell, which leaves gaps between
                // neighbours.
                scale.x = hit_box_padded_width - PADDING;
                scale.y = 1;
                scale.z = box_width - PADDING;
                // Centres box j in its share of the row; row 1 has two boxes 1.657 wide, placed at
                // x = -0.828 and +0.828.
                pos.x = hit_box_padded_width * (j + 0.5f) - max_range_width / 2;
                // Row 0 sits at z = 1.6 and the others at (i + 0.5) × 2, but Activate overwrites
                // every z from hitRange.
                pos.z = box_width * (i == 0 ? 0.8f : i + 0.5f);
                // Row 0 holds a single box, so this runs once and puts the impact effect at z = 1.
                if (i == 0)
                {
                    var pos_tmp = impactParticleObj.transform.localPosition;
                    pos_tmp.z = box_width * 0.5f;
                    impactParticleObj.transform.localPosition = pos_tmp;
                }

                singleCollider.Init(i, pos, scale, startSizeMultiplier, IncreaseSizePerDepthMultiplier);
                kagikoAoEHitBoxList.Add(singleCollider);
            }

           
        }

        //エフェクトにかかるあたり判定の衝突情報を受け取る．
        foreach (var box in kagikoAoEHitBoxList)
        {
            // Only enter events are forwarded, tagged with this area so listeners know which area
            // hit the player.
            box.OnTriggerEnteredPlayer += (col) =>
            {
                OnTriggerEnterPlayer?.Invoke(this, col);
            };
        }

        gameObject.SetActive(true);
    }

    public void Activate(int id, int actEntryNumber, float hitRange, Vector3 position, Vector3 direction)
    {
        this.id = id;

        gameObject.transform.position = position;

        // Yaw from world forward around the up axis, from -180 to 180; a direction of (1,0,0)
        // gives 90.
        float offsetAngle =  Vector3.SignedAngle(Vector3.forward, direction, Vector3.up);
        Vector3 eulerAngle = gameObject.transform.localEulerAngles;
        eulerAngle.y = offsetAngle;
        gameObject.transform.localEulerAngles = eulerAngle;
        LeftTime = LIFE_TIME;
        ActivatePlayerEntryNumber = actEntryNumber;
        // Spaces rows evenly over the given range: 10 gives the Init spacing of 2, and 15 puts
        // rows at z = 1.5, 4.5 … 13.5. Only z positions change; box sizes stay as Init set them.
        float hitBoxIntervalDistance = hitRange / HIT_BOX_NUM;
        foreach (var box in kagikoAoEHitBoxList)
        {
            Vector3 pos = box.transform.localPosition;
            pos.z = hitBoxIntervalDistance * (box.Order + 0.5f);
            box.transform.localPosition = pos;
            // Each box lifts itself and looks for the road below the activation height.
            box.Activate(position.y);
        }

        UJKAudio.Play3DSfx("SFX_BTL_001_SKILL1", soundSouceTransform.gameObject);
        impactParticleObj.SetActive(true);
    }

    public void Deactivate()
    {
        impactParticleObj.SetActive(false);
        foreach (var box in kagikoAoEHitBoxList)
        {
            box.Deactivate();
        }
    }

    public float PastTime(float dt)
    {
        // Clamps at zero, so the owner sees a remaining time of 0, never a negative one, once the
        // lifetime is spent.
        LeftTime = LeftTime < dt ? 0 : LeftTime - dt;
        transformHitBox();
        return LeftTime;
    }

    private void Awake()
    {

    }

    private void transformHitBox()
    {
        // Elapsed time since Activate, from 0 to 1.48.
        float pastTime = LIFE_TIME - LeftTime;

        foreach(var hitBox in kagikoAoEHitBoxList)
        {
            float rate = 0;

            // Row 2 starts at 0.24 s, for example.
            float startTime = hitBox.Order * INTERVAL_TIME;
            // The expanding and shrinking times are 0, so their branches never match and their
            // divisions never run; a row's rate jumps from 0 to 1 at its start time and back to 0
            // after WAIT_TIME, the initial value.
            if (pastTime < startTime)
            {
                rate = 0f;
            }
            else if (pastTime < startTime + EXPANDING_STATE_FINISH_TIME)
            {
                rate = (pastTime - startTime) / EXPANDING_STATE_FINISH_TIME;
            }
            else if (pastTime < startTime + EXPANDING_STATE_FINISH_TIME + WAIT_TIME)
            {
                rate = 1;
            }
            else if (pastTime < startTime + EXPANDING_STATE_FINISH_TIME + WAIT_TIME + SHRINKING_STATE_FINISH_TIME)
            {
                rate = 1 - (pastTime - startTime - WAIT_TIME) / SHRINKING_STATE_FINISH_TIME;
            }

            // Rate 0 hides the box's collider and rate 1 gives full height.
            hitBox.ChanageHeight(rate);
        }

    }
}
