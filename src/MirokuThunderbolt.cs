/*
 * Runs one thunderbolt from a pool slot. Reserve claims it for a player, and Activate moves it and
 * restarts a coroutine that shows the warning, then the lightning hit area and the field together.
 * The lightning lasts 0.1 seconds and the field lasts 10 seconds from the strike, after which the
 * slot is marked free again. Deactivate cuts this short and frees the slot at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ChaseGame.GameConstants;


/// <summary>
/// 御籤の落雷
/// </summary>
public class MirokuThunderbolt : MonoBehaviour
{
    // 警告が表示される時間
    private const float DISPLAY_OMEN_TIME = 1.25f;
    // 攻撃判定が発生している時間
    private const float ENABLE_HIT_COLLIDER_TIME = 0.1f;
    // フィールドが展開している時間
    private const float ENABLE_FIELD_TIME = 10.0f;
    // なし
    private const int NonPlayerEntryNumber = -1;

    // 警告エフェクト用コンポーネント
    [SerializeField]
    private MirokuThunderboltOmen thunderboltOmen = default;
    // 落雷エフェクト用コンポーネント
    [SerializeField]
    private MirokuThunderboltLightning thunderboltLightning = default;
    // 低速エリア用コンポーネント
    [SerializeField]
    private MirokuThunderboltField thunderboltField = default;
    // 現在動作中の処理
    private Coroutine coroutine;

    // 低速エリアへの参照用
    public ISkillEffectArea SpeedChangeArea { get { return this.thunderboltField; } }
    // 攻撃判定をする場所への参照用
    public ISkillEffectArea HitArea { get { return this.thunderboltLightning; } }
    // ID
    public int ObjectId { get; private set; }
    // スキルを発動したプレイヤーの番号
    public int ActivatePlayerEntryNumber { get; private set; }

    // 生成直後
    private void Awake()
    {

    }

    // 初期化処理
    public void Init(int id)
    {
        // -1 is the same value that Deactivate and the end of CoPlay restore.
        this.ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        this.ObjectId = id;
    }

    // 発動準備
    public void Reserve(int actEntyNumber)
    {
        this.ActivatePlayerEntryNumber = actEntyNumber;
    }

    // 発動して処理を開始する
    public void Activate(int actEntyNumber, Vector3 position)
    {
        this.ActivatePlayerEntryNumber = actEntyNumber;
        this.transform.position = position;

        this.thunderboltOmen.Deactivate();
        this.thunderboltLightning.Deactivate();
        this.thunderboltField.Deactivate();

        // Stopping the running sequence first lets a re-activation restart the timeline instead of
        // running two sequences at once.
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }

        this.coroutine = StartCoroutine(this.CoPlay());
    }

    // 停止する
    public void Deactivate()
    {
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }

        this.thunderboltOmen.Deactivate();
        this.thunderboltLightning.Deactivate();
        this.thunderboltField.Deactivate();
        this.ActivatePlayerEntryNumber = NonPlayerEntryNumber;
    }

    // 処理
    private IEnumerator CoPlay()
    {
        // The effects start one frame after Activate.
        yield return null;

        this.thunderboltOmen.Activate();
        yield return new WaitForSeconds(DISPLAY_OMEN_TIME);
        this.thunderboltOmen.Deactivate();

        this.thunderboltLightning.Activate(this.ActivatePlayerEntryNumber);
        this.thunderboltField.Activate(this.ActivatePlayerEntryNumber);

        yield return new WaitForSeconds(ENABLE_HIT_COLLIDER_TIME);

        this.thunderboltLightning.Deactivate();

        // The field's wait is measured from the strike. For example, the lightning fires about
        // 1.25 s after the first frame, goes off at 1.35 s, and the field ends at 11.25 s.
        yield return new WaitForSeconds(ENABLE_FIELD_TIME - ENABLE_HIT_COLLIDER_TIME);
        this.thunderboltField.Deactivate();
        this.ActivatePlayerEntryNumber = NonPlayerEntryNumber;

        this.coroutine = null;
    }
}
