/*
 * Runs one ghost effect that follows a player. Activate snaps it to the owner's rigidbody, fires
 * the in animation, enables the hit collider, restarts the follow coroutine and plays the skill
 * sound. The sound is flat for the local player and placed at the effect for others. Deactivate
 * clears the owner, fires the end animation and disables the collider, while the coroutine keeps
 * tracking the player for four more seconds. Only colliders tagged Player raise
 * OnTriggerEnteredPlayer, with no obstacle check.
 */
using ChaseGame;
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

/// <summary>
/// ボタンイクエップの当たり判定と演出を管理する
/// </summary>
public class BotanEquipGhostEffect : MonoBehaviour, IBotanEquipGhostEffect
{
    // 初期化用のプレイヤー番号.
    private const int NonPlayerEntryNumber = -1;

    private IGameMainDataStores gameMainDataStores;
    private IBattlePlayerUnit battlePlayerUnit;

    public int ActivatePlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;
    public Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }

    [SerializeField]
    private GameObject effect;

    [SerializeField]
    private Collider hitCollider;

    [SerializeField]
    private Animator animator;

    private CancellationTokenSource source;
    private CancellationToken token;

    /// <summary>
    /// プレイヤーに追従するコルーチンのプロパティ
    /// </summary>
    private Coroutine followPlayerCoroutine;

    private bool isEndTrigger = false; // 消去トリガーが送信されたかのフラグ
    
    /// <summary>
    /// ボタンエップを初期化する
    /// </summary>
    /// <param name="iGMDS"></param>
    public void Init(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        this.ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        source = new CancellationTokenSource();
        token = source.Token;

        // The visual object stays enabled, and the hit collider stays off until Activate, so an
        // unused slot cannot report touches.
        effect?.SetActive(true);
        hitCollider?.gameObject.SetActive(false);
    }

    /// <summary>
    /// ボタンエップを発動する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    public void Activate(int actEntryNumber)
    {
        this.ActivatePlayerEntryNumber = actEntryNumber;
        this.battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(ActivatePlayerEntryNumber);
        var pos = this.battlePlayerUnit.Rigidbody.position;
        this.gameObject.transform.position = pos;
        // Resetting the opposite trigger first keeps a pending end from firing after the new in.
        animator?.ResetTrigger("end");
        animator?.SetTrigger("in");
        isEndTrigger = false;
        hitCollider?.gameObject.SetActive(true);
        // Stopping the old coroutine keeps two loops from moving the effect, and keeps an old
        // loop's ending from clearing the new owner's unit.
        if (this.followPlayerCoroutine != null)
        {
            this.StopCoroutine(this.followPlayerCoroutine);
        }
        // 消去後も少しの間プレイヤーに追従する
        this.followPlayerCoroutine = this.StartCoroutine(this.coFollowPlayer(4.0f));
        // 自分のアバターの取った時の音初回のみ出なので適度に抜く
        if (actEntryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_007_SKILL1");
        }
        else
        {
            UJKAudio.Play3DSfx("SFX_BTL_007_SKILL1", this.gameObject);
        }
    }

    /// <summary>
    /// ボタンエップを非アクティブにする
    /// </summary>
    public void Deactivate()
    {
        // Leaves battlePlayerUnit set, so the follow coroutine can keep tracking the player during
        // the end animation.
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        animator?.ResetTrigger("in");
        animator?.SetTrigger("end");
        isEndTrigger = true;
        hitCollider?.gameObject.SetActive(false);
    }

    /// <summary>
    /// エフェクトのポジションをプレイヤーの位置にする
    /// </summary>
    /// <param name="followTimeAfterDeactivate">非アクティブになった後このコルーチンを呼び続ける時間</param>
    /// <returns></returns>
    private IEnumerator coFollowPlayer(float followTimeAfterDeactivate)
    {
        var erapseTime = 0.0f;
        while (erapseTime < followTimeAfterDeactivate)
        {
            if (this.battlePlayerUnit != null && this.battlePlayerUnit.Rigidbody != null)
            {
                this.gameObject.transform.position = this.battlePlayerUnit.Rigidbody.position;
            }

            // 非アクティブになった時点から経過を測る
            if (this.isEndTrigger || erapseTime > 0.0f)
            {
                erapseTime += Time.deltaTime;
            }

            yield return null;
        }

        // Dropping the unit ends the following, and the effect stays where it was until Activate
        // sets a new unit.
        this.battlePlayerUnit = null;
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            this.OnTriggerEnteredPlayer?.Invoke(this, other);
        }
    }
}
