/*
 * Turns a pooled trigger into a skill area that sits on one player's rigidbody. Activate records
 * the owner, scales the child collider, moves the area to the owner and enables the collider.
 * Update keeps the area on the owner until Deactivate clears the owner. Init must run first,
 * because Activate reads the player root through the stored data stores. When a collider tagged
 * Player enters, a raycast from the area to that player checks for a solid collider between them,
 * and only a clear line raises OnTriggerEnterPlayer with this area and the entering collider.
 */
using ChaseGame;
using System;
using UnityEngine;

/// <summary>
/// 天馬の守護の当たり判定を管理する
/// </summary>
public class AilesMauditesHitCollider : MonoBehaviour, ISkillEffectArea
{
    // 初期化用のプレイヤー番号.
    private const int NonPlayerEntryNumber = -1;

    private IGameMainDataStores gameMainDataStores;
    private IBattlePlayerUnit battlePlayerUnit;

    /// <summary>
    /// Stays -1 while idle, so a lookup by entry number never matches an inactive area; Activate
    /// sets it and Deactivate puts it back.
    /// </summary>
    public int ActivatePlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;
    public Transform Transform => this.transform;
    public GameConstants.SkillType SkillType { get; private set; }
    public GameConstants.AreaEffectType EffectType { get; set; }
    public Vector3 EffectValues { get; set; } = Vector3.zero;
    public int Id { get; set; }

    [SerializeField]
    private Collider hitCollider;

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    public void Init(IGameMainDataStores iGMDS, int id)
    {
        this.gameMainDataStores = iGMDS;
        this.ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        this.SkillType = GameConstants.SkillType.None;
        this.Id = id;
    }

    /// <summary>
    /// 疑似障害物を生成する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="size"></param>
    /// <param name="type"></param>
    public void Activate(int actEntryNumber, float size, GameConstants.SkillType type)
    {
        this.SkillType = type;
        this.ActivatePlayerEntryNumber = actEntryNumber;
        this.battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(ActivatePlayerEntryNumber);
        // Only the child collider is scaled, uniformly, and the root keeps its own scale; a size
        // of 1.5 gives a local scale of (1.5, 1.5, 1.5).
        hitCollider.transform.localScale = Vector3.one * size;
        // Assumes the owner has a unit with a rigidbody; a null unit or rigidbody here throws, so
        // callers check the rigidbody before activating.
        var pos = this.battlePlayerUnit.Rigidbody.position;
        this.transform.position = pos;
        hitCollider.gameObject.SetActive(true);
    }

    /// <summary>
    /// 疑似障害物された自身を非アクティブにする
    /// </summary>
    public void Deactivate()
    {
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        // Clearing the unit stops Update from moving the area, so it stays where it was last
        // placed.
        this.battlePlayerUnit = null;
        hitCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// 発動中すたーぷるの持ち主を追従する
    /// </summary>
    private void Update()
    {
        // Runs every frame, also while idle, but moves the area only while an owner unit is set.
        if (this.battlePlayerUnit != null && this.battlePlayerUnit.Rigidbody != null)
        {
            this.gameObject.transform.position = this.battlePlayerUnit.Rigidbody.position;
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Debug.Log($"PCW:DamagePoint", other.gameObject);
            // ヒット判定
            var targetTransform = other.transform;
            // A solid collider on the line to the player cancels the hit, and no event is raised
            // for that entry.
            if (targetTransform != null && this.CheckObstacle(targetTransform, out var hitObstacle))
            {
                Debug.Log($"PCW:障害物に当たっているので無効 {hitObstacle.name} {hitObstacle.layer} {hitObstacle.tag}", hitObstacle);
                Debug.Log($"障害物に当たっているので無効 {hitObstacle.name} {hitObstacle.layer} {hitObstacle.tag}", hitObstacle);
                return;
            }
            Debug.Log("PCW:Hit " + this.name + " -> " + other.name, other.gameObject);
            Debug.Log("----- Hit ----- " + this.name + "-> " + other.name, other.gameObject);

            Debug.Log($"{GetType()} is Player");
            this.OnTriggerEnterPlayer?.Invoke(this, other);
        }
    }

    /// <summary>
    /// 疑似障害物と対象の間に障害物がないか判定する処理
    /// </summary>
    /// <param name="target"></param>
    /// <param name="hitObstacle"></param>
    /// <returns></returns>
    private bool CheckObstacle(Transform target, out GameObject hitObstacle)
    {
        // Raises the ray by 0.3 units at both ends, so it runs just above the two positions rather
        // than through their exact points.
        if (this.CheckObstacleForShutter(target, out hitObstacle, 0.3f) == true)
        {
            Debug.Log("CheckObstacle phase1 ng");
            return true;
        }

        return false;
    }

    private bool CheckObstacleForShutter(Transform target, out GameObject hitObstacle, float offsetY)
    {
        var OFFSET = new Vector3(0, offsetY, 0);

        var checkStartPos = this.transform.position + OFFSET;
        var targetTransform = target.transform;
        hitObstacle = null;

        // Example: an area at (0, 0, 0) and a target at (3, 0, 4) give a ray from (0, 0.3, 0) in
        // direction (0.6, 0, 0.8) with length 5, so nothing beyond the target is tested.
        var rayVec = targetTransform.position + OFFSET - checkStartPos;
        var raylength = rayVec.magnitude;
        rayVec.Normalize();

        // The fixed layer mask limits which colliders the ray can hit; RaycastAll returns every
        // hit along the segment, not only the first.
        var hits = Physics.RaycastAll(checkStartPos, rayVec, raylength, 512);
        var result = false;

        foreach (var hit in hits)
        {
            // Trigger colliders and colliders tagged Shutter never block; the first other collider
            // in the returned array is reported, and RaycastAll does not sort its hits by
            // distance.
            if (hit.collider.isTrigger == false && hit.collider.tag != "Shutter")
            {
                hitObstacle = hit.collider.gameObject;
                result = true;
                break;
            }
        }

        return result;
    }
}
