/*
 * Charges and releases a slash that lays a fan of cluster bursts in front of the actor. Init works
 * out the full-size grid of points and creates one cluster per point, which caps how many Activate
 * can use. Prepare starts two coroutines: a range indicator that follows the actor and grows with
 * charge time, and an accumulate effect. Activate places the slash, rebuilds the grid scaled by
 * charge, fires the clusters row by row with staggered delays, hides the clusters it does not need
 * and ends the indicator. The data store reads activeSkillId and PressingTime and advances
 * PressingTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ChaseGame.GameConstants;
using UnityEngine;

// 浄化の斬撃クラス
public class JoukaSlash : MonoBehaviour, ISkillEffectArea
{
    /// <summary>
    /// These are the full-size sizes; Activate multiplies both by scaleRate.
    /// </summary>
    private const float MAX_DEPTH = 7.5f; // 最大の深さ
    private const float MAX_WIDTH = 5f; // 最大の横幅

    // この時間経過しても斬撃が出ている場合は座標が変わったと判定して斬撃をし直す
    private const float ContinueTime = 0.15f;
    /// <summary>
    /// Each row i waits i × DeltaTime before bursting, so row 4 fires after 0.136 s, and
    /// ContinueTime is each burst's hitbox window.
    /// </summary>
    private const float DeltaTime = 0.034f;   // 1 / 29(60fpsの半分)

    [SerializeField]
    private JoukaClusterAmaryllis effectClusterAmaryllis;

    [SerializeField]
    private Animator rangeAnimator;
    [SerializeField]
    private Animator effectAccumlateAnimator;

    // 全おまもりの座標リスト
    private List<(int waitTimerCount, Vector2 place)> effectPlaceList;
    // オブジェクトを配置する芋づるリスト
    private List<JoukaClusterAmaryllis> amaryllisList;

    private bool isDisplayOmen = false;
    private bool isDisplayAccumulate = false;
    private Coroutine coDisplayOmen;
    private Coroutine coDisplayAccumlate;

    /// <summary>
    /// Besides the spacing between points, this is also added to chargeTimeMax as a time margin in
    /// CoDisplayAccumlate.
    /// </summary>
    private const float devDistance = 1.5f; // おまも同士の距離
    private Coroutine coroutine;

    /// <summary>
    /// This starts at 0 and becomes -1 on Deactivate; the data store counts a slash as charging
    /// while it is non-negative.
    /// </summary>
    public int activeSkillId { get; private set; }

    public float PressingTime { get; set; } = 0;

    public int Id { get; private set; }
    private const int NonPlayerEntryNumber = -1;
    public int ActivatePlayerEntryNumber { get; private set; }
    public SkillType SkillType { get; private set; } = SkillType.PlayerManual;
    public AreaEffectType EffectType { get; private set; }

    public Vector3 EffectValues { get; private set; } = Vector3.zero;
    public Transform Transform { get { return transform; } }

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    private void Awake()
    {
        // Awake runs when the object is instantiated, so these lists exist before the data store
        // calls Init.
        effectPlaceList = new List<(int waitTimerCount, Vector2 place)>();
        amaryllisList = new List<JoukaClusterAmaryllis>();
    }

    public void Init(int id)
    {
        // The full-size layout gives 16 points, so 16 clusters are created; Activate stops placing
        // clusters when it runs out.
        CalcEffectPlace(MAX_WIDTH, MAX_DEPTH);

        foreach (var effect in effectPlaceList)
        {
            JoukaClusterAmaryllis obj = GameObject.Instantiate(effectClusterAmaryllis, this.transform);
            obj.ReplaceEffect(effect.place);
            amaryllisList.Add(obj);
        }

        // 獲得タイミングなのでプレイヤーの識別はいらない
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        Id = id;
    }

    // 発動準備
    public void Prepare(int aId, float chargeTimeMax, Transform actorTransform, Transform accumulateTransform)
    {
        // A non-negative id makes the data store's Update start adding to PressingTime.
        this.activeSkillId = aId;

        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        PressingTime = 0f;
        isDisplayOmen = true;
        isDisplayAccumulate = true;
        //順次化する為StartCoroutineしている
        if (coDisplayOmen != null)
        {
            StopCoroutine(coDisplayOmen);
        }
        coDisplayOmen = StartCoroutine(CoDisplayOmen(chargeTimeMax, actorTransform));
        if (coDisplayAccumlate != null)
        {
            StopCoroutine(coDisplayAccumlate);
        }
        coDisplayAccumlate = StartCoroutine(CoDisplayAccumlate(chargeTimeMax, accumulateTransform));
    }

    IEnumerator CoDisplayOmen(float chargeTimeMax, Transform actorTransform)
    {
        float erapseTime = 0f;
        // 表示
        rangeAnimator.ResetTrigger("End");
        rangeAnimator.transform.position = actorTransform.position;
        rangeAnimator.gameObject.SetActive(true);

        // The loop ends when Activate or Deactivate clears isDisplayOmen; the transform check also
        // catches a destroyed actor.
        while (isDisplayOmen && actorTransform != null)
        {
            erapseTime += Time.deltaTime;
            // With chargeTimeMax 2, at 0.5 s the rate 0.25 is clamped to 0.4 (scale 3), and from 2
            // s on it is 1 (scale 7.5); this matches the data store's scale clamp.
            float devRate = Mathf.Clamp(erapseTime / chargeTimeMax, 0.4f, 1f);
            Vector3 rangeScale = Vector3.one * MAX_DEPTH * devRate;
            // Height stays at 1, so only the ground footprint grows.
            rangeScale.y = 1;
            rangeAnimator.transform.localScale = rangeScale;
            rangeAnimator.transform.position = actorTransform.position;

            yield return null;
        }

        rangeAnimator.SetTrigger("End");

        // The object stays visible for 0.6 s while the End animation plays.
        yield return new WaitForSeconds(0.6f);
        //終了モーションの為のwait
        rangeAnimator.gameObject.SetActive(false);
        coDisplayOmen = null;
    }

    IEnumerator CoDisplayAccumlate(float chargeTimeMax, Transform accumerateTransform)
    {
        var onEndTrigger = false;
        var onFinishOmenTrigger = false;
        var time = 0f;
        // 表示
        effectAccumlateAnimator.transform.position = accumerateTransform.position;
        effectAccumlateAnimator.gameObject.SetActive(true);
        effectAccumlateAnimator.ResetTrigger("END");
        effectAccumlateAnimator.ResetTrigger("FORCE_END");
        effectAccumlateAnimator.SetTrigger("START");

        while (isDisplayAccumulate)
        {
            effectAccumlateAnimator.transform.position = accumerateTransform.position;
            time += Time.deltaTime;
            // With a 2 s charge, FORCE_END fires once at 3.5 s unless END has already been sent.
            if (time >= chargeTimeMax + devDistance && onFinishOmenTrigger == false && onEndTrigger == false)
            {
                effectAccumlateAnimator.SetTrigger("FORCE_END");
                onFinishOmenTrigger = true;
            }
            // END is sent once, when the indicator loop ends; the effect keeps following until
            // Deactivate clears isDisplayAccumulate.
            if (isDisplayOmen == false && onEndTrigger == false)
            {
                effectAccumlateAnimator.ResetTrigger("START");
                effectAccumlateAnimator.ResetTrigger("FORCE_END");
                effectAccumlateAnimator.SetTrigger("END");
                onEndTrigger = true;
            }
            yield return null;
        }

        effectAccumlateAnimator.gameObject.SetActive(false);
        coDisplayAccumlate = null;
    }

    // 実効処理
    public void Activate(int actEntryNumber, Vector3 position, Vector3 forward, float scaleRate)
    {
        ActivatePlayerEntryNumber = actEntryNumber;

        // 別に処理しているのでおまけ本体は単なる座標オブジェとする
        rangeAnimator.transform.localPosition = Vector3.zero;

        // 位置設定
        this.transform.position = position;
        this.transform.forward = forward;

        // A smaller scale gives fewer rows and columns, and any clusters left over are hidden
        // below.
        CalcEffectPlace(MAX_WIDTH * scaleRate, MAX_DEPTH * scaleRate);

        // 座標リストを元に配置設定
        int i = 0;
        foreach (var effect in effectPlaceList)
        {
            // This stops placing clusters when the pool from Init is exhausted.
            if (amaryllisList.Count <= i)
            {
                break;
            }

            var obj = amaryllisList[i];
            obj.ReplaceEffect(effect.place);
            // Row 2 bursts after 0.068 s, with its hitbox live for 0.15 s.
            obj.Activate(effect.waitTimerCount * DeltaTime, ContinueTime);
            i++;
        }

        // 余りがあれば隠しておく
        for (; i < amaryllisList.Count; ++i)
        {
            amaryllisList[i].Deactivate();
        }

        // Clearing this flag ends the indicator loop and triggers END on the accumulate effect.
        isDisplayOmen = false;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Nothing is stopped directly; the cleared flags end both coroutine loops on their next frame,
    /// and -1 stops PressingTime from growing and stops skill-id lookups from matching.
    /// </summary>
    public void Deactivate()
    {
        activeSkillId = -1;
        isDisplayOmen = false;
        isDisplayAccumulate = false;
        ActivatePlayerEntryNumber = -1;
        PressingTime = 0;
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log(string.Format("{0} OTE {1} {2}", GetType(), other.name, other.tag));

        // Only Player-tagged colliders reach the enter callback.
        if (other.tag == "Player")
        {
            Debug.Log(string.Format("{0} is Player", GetType()));
            OnTriggerEnterPlayer?.Invoke(this, other);
        }
    }

    // 配置する場所を計算する
    private void CalcEffectPlace(float width, float depth)
    {
        effectPlaceList.Clear();
        // Worked at full size: depth 7.5 gives 5 rows 1.5 apart at z 0.75, 2.25, 3.75, 5.25 and
        // 6.75.
        int rowNum = Mathf.CeilToInt(depth / devDistance);
        float rowDistance = depth / rowNum;
        // z軸
        for (int i = 0; i < rowNum; i++)
        {
            float pos_z = i * rowDistance + (devDistance / 2);

            //rad = τ / 6
            float willSetWidth = Mathf.Cos((pos_z / depth) * ((2 * Mathf.PI) / 6)) * width / 2 * 2;
            int colNum = Mathf.CeilToInt(willSetWidth / devDistance);
            float colDistance = willSetWidth / colNum;

            // x軸
            for (int k = 0; k < colNum; k++)
            {
                // Columns are centred on x = 0; for 4 columns 1.243 apart this gives -1.86, -0.62,
                // 0.62 and 1.86.
                float pos_x = (k - ((colNum - 1) / 2f)) * colDistance;

                // The row index is stored as the wait count, so rows further away burst later.
                effectPlaceList.Add((i, new Vector2(pos_x, pos_z)));
            }
        }
    }
}
