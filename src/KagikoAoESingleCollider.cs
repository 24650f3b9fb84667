/*
 * One cell of the Kageko fan: its collider, NavMesh obstacle and particles. Init fixes its row,
 * place, scale and particle size. Activate picks one child particle by weight and starts an
 * unawaited task that lifts the cell and drops it onto the nearest road below. ChanageHeight,
 * called each frame by the fan, shows the collider and obstacle only once the cell is over road.
 * OnTriggerEnter reports colliders tagged Player.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using ChaseGame;
public class KagikoAoESingleCollider : MonoBehaviour
{
    /// <summary>
    /// Full collider height at rate 1, also the lift applied before the ground cast.
    /// </summary>
    private const float HIT_BOX_MAX_HIGHT = 3f;
    //地面と当たり判定の狭間に謎の隙間が表示される．[-]の値は当たり判定を少し地面に沈めるための定数
    private const float HIT_BOX_HIGHT_PADDING = -0.05f;

    /// <summary>
    /// Set only when the ground cast finds road; until then ChanageHeight will not enable the
    /// collider.
    /// </summary>
    private bool isOnGround = false;

    [SerializeField] private NavMeshObstacle obstacle = null;
    [SerializeField] private Collider hitBoxCollider = null;
    [SerializeField] private ParticleSystem rootParticle = null;

    [Serializable]
    private struct ChileParticleParam
    {
        //子パーティクルの種類．
        public ParticleSystem particle;
        //生成確率
        public int probability;
    }

    /// <summary>
    /// Sum of the child weights; Activate rolls a number from 1 to this value.
    /// </summary>
    private int probabilityNumTotal;

    [SerializeField] ChileParticleParam[] childParticleSystems = null;

    //オーダー
    private int order;

    //オーダーのゲッター
    public int Order
    {
        get
        {
            return order;
        }
    }

    //オーラを当てたプレイヤーを送る
    public Action<Collider> OnTriggerEnteredPlayer { get; set; }

    private void Start()
    {
        probabilityNumTotal = 0;
        foreach (var item in childParticleSystems)
        {
            probabilityNumTotal += item.probability;
        }
        obstacle.enabled = false;
        // Cell stays hidden until ChanageHeight gets a positive rate.
        hitBoxCollider.gameObject.SetActive(false);
        rootParticle.gameObject.SetActive(false);
    }

    //エフェクトのサイズを指定する．連鎖の深さに影響されてしまう
    public void Init(int orderNumber, Vector3 position, Vector3 scale, float startSize, float IncreaseSizePerDepth)
    {
        //状態を初期化する
        isOnGround = false;
        //オーダー
        order = orderNumber;

        //初期化では位置を置いておく
        transform.localPosition = position;
        transform.localScale = scale;

        //エフェクトのサイズを変更する
        foreach (var item in childParticleSystems)
        {
            var main = item.particle.main;
            // Size grows with row; with the defaults 1.5 and 0.4, row 4 gets 3.1.
            var size = startSize + (order * IncreaseSizePerDepth);
            // Random start size from 80 % to 100 %, e.g. 2.48 to 3.1 for row 4.
            var sizeWidth = new ParticleSystem.MinMaxCurve(size * 0.8f, size * 1f);
            main.startSizeX = sizeWidth;
            main.startSizeY = sizeWidth;
            main.startSizeZ = sizeWidth;
        }
    }

    //フィールド上に存在し，オブジェクトが存在している状態へ
    public void Activate(float actPosHeight)
    {
        isOnGround = false;
        obstacle.enabled = false;
        hitBoxCollider.gameObject.SetActive(false);
        rootParticle.gameObject.SetActive(false);
        //子エフェクトを一つだけ活用し　ガワを変える
        int activeParticleNum = UnityEngine.Random.Range(1, probabilityNumTotal + 1);

        int max = 0, min = 0;
        foreach (var childParticle in childParticleSystems)
        {
            min = max;
            max += childParticle.probability;
            // Each child owns the roll range (min, max]; weights 3 and 1 give rolls 1–3 to the
            // first and 4 to the second. A weight of 0 is never chosen.
            if (min < activeParticleNum && activeParticleNum <= max)
            {
                childParticle.particle.gameObject.SetActive(true);
            }
            else
            {
                childParticle.particle.gameObject.SetActive(false);
            }
        }

        // Not awaited: Activate returns before grounding finishes.
        activateHitBox(actPosHeight);
    }

    //地面と障害物を検知し，障害物に親を合わせるために少し位置を合わせる．
    //body部分の位置を親から少し浮かせている
    private async Task activateHitBox(float actPosHeight)
    {
        Vector3 transformPos = this.gameObject.transform.localPosition;
        // Starts the cast 3 units above the given height.
        transformPos.y = actPosHeight + HIT_BOX_MAX_HIGHT;
        this.gameObject.transform.localPosition = transformPos;
        await Task.Delay(16);
        // Casts 15 units straight down and keeps every hit, not just the first.
        RaycastHit[] hits = Physics.RaycastAll(transform.position, Vector3.down, 15f);
        float minLen = float.MaxValue;
        if (hits.Length != 0)
        {
            foreach (var item in hits)
            {
                //hitした位置にステージオブジェクトがあれば
                StageObjectAttribute script = StageObjectAttribute.FindStageObjectAttribute(item.collider.gameObject);
                // Only road stage objects count as ground, and the nearest one wins.
                if (script != null && script.type == StageObjectType.Road)
                {
                    if (minLen > item.distance)
                    {
                        minLen = item.distance;
                    }
                    isOnGround = true;
                }
            }
            //地面にいた
            if (isOnGround)
            {
                // Drops by the nearest road distance, then 0.05 more to sink the cell slightly; a
                // road 3 below lands it at the given height minus 0.05.
                transformPos.y -= minLen;
                transformPos.y += HIT_BOX_HIGHT_PADDING;
                this.gameObject.transform.localPosition = transformPos;
            }
        }
    }

    //ヒットボックスの高さを指示する値をもらう.
    //指示する値が0以下なら当たり判定は無効化されます．
    public void ChanageHeight(float rate)
    {
        //当たり判定コライダーのスケールを調整
        float y_scale = HIT_BOX_MAX_HIGHT * rate;

        // Hiding clears the collider and obstacle but leaves the root particle on.
        if (rate <= 0 && hitBoxCollider.gameObject.activeSelf)
        {
            obstacle.enabled = false;
            hitBoxCollider.gameObject.SetActive(false);
        }
        else if (rate > 0 && isOnGround && !hitBoxCollider.gameObject.activeSelf)
        {
            // Cells with no road under them never turn on.
            obstacle.enabled = true;
            hitBoxCollider.gameObject.SetActive(true);
            rootParticle.gameObject.SetActive(true);
        }

        //1を入力したら全オブジェクト文の高さになる
        var scaling = hitBoxCollider.transform.localScale;
        // Rate 1 gives height 3; rate 0 gives a flat collider.
        scaling.y = y_scale;
        hitBoxCollider.transform.localScale = scaling;
    }

    //ヒットボックスを無効化する
    public void Deactivate()
    {
        // Only the collider is hidden; the obstacle and particles keep their state.
        hitBoxCollider.gameObject.SetActive(false);
    }

    //当たり判定に他のオブジェクトが入ったら、呼ばれる
    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");

        //衝突判定を行っているオブジェクトのタグが特定のタグならば
        if (other.tag == "Player")
        {
            //衝突されたプレイヤーの情報を送る
            Debug.Log($"{GetType()} is Player");
            // Passes the player's collider to the fan, which adds its own identity.
            OnTriggerEnteredPlayer?.Invoke(other);
        }
    }
}
