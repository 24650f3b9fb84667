/*
 * Follows a player's rigidbody with a NavMeshAgent used as a path planner, while a brain object
 * picks targets and produces input. ActivateAgent creates the brain and starts a loop that runs at
 * the brain's refresh interval or when the brain finishes a move. Each run places the NavMeshAgent
 * at the player, asks the brain for a target and hands the path corners back. Each frame,
 * UpdateInput syncs this object to the rigidbody, requests jump, slide or break actions from
 * raycasts, off-mesh links and tags, then updates the brain. Trigger contacts are counted per tag
 * to report hiding areas, and area costs follow the think level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// CPUのナビメッシュ・エージェントクラス 
/// </summary>
public class CpuNavMeshAgent : MonoBehaviour, ICpuNavMeshAgent
{
    /// <summary>
    /// Values are nav mesh area indices; RenewAreaCost shifts 1 by each one to build the area mask.
    /// </summary>
    enum NavemeshAreaType
    {
        Walkable = 0,
        NotWalkable = 1,
        Jump = 2,
        NeedSliding = 3,
        NeedJump = 4,
        OpenPlace = 5,
        BigJumpPoint = 6,
        Water = 7,
        Sea = 8,
    }

    /// <summary>cpuのブレイン</summary>
    CpuAgentBrain cpuAgentBrain;
    public CpuAgentBrain CpuAgentBrain { get { return cpuAgentBrain; } }
    public IChaseBattleNetInput CpuInput { get { return cpuAgentBrain.CpuInput; } }

    /// <summary>trueのときにナビメッシュ・エージェント処理を実施できる</summary>
    public bool Running { get; private set; }
    /// <summary>ナビメッシュ・エージェント</summary>
    NavMeshAgent navMeshAgent;

    IBattlePlayerUnit playerUnit;

    /// <summary>
    /// Counts overlapping trigger colliders per tag, so a tag stays touched until the last collider
    /// carrying it is left.
    /// </summary>
    Dictionary<string, int> effectCountDictionary;
    public System.Action<int, ICpuSituationData.PlayerSightState, bool> OnTouchEffectArea { get; set; }

    /// <summary>
    /// True while a path refresh is in progress. It keeps the timed loop and onMoveFinish from
    /// starting overlapping refreshes.
    /// </summary>
    bool isSetDestinationLock;

    /// <summary>
    /// ナビメッシュ・エージェント処理を 有効にする
    /// </summary>
    /// <param name="iGMDS">ゲームデータ</param>
    /// <param name="situation">状況データ</param>
    /// <param name="iBPU">バトルプレイヤー情報</param>
    /// <param name="cpuPersonality">個性</param>
    public void ActivateAgent(IGameMainDataStores iGMDS, ICpuSituationData situation, IBattlePlayerUnit iBPU, CpuPersonalityData cpuPersonality)
    {
        cpuAgentBrain = new CpuAgentBrain(iGMDS, iBPU, situation, cpuPersonality);
        effectCountDictionary = new Dictionary<string, int>();
        playerUnit = iBPU;

        Running = true;

        // A finished move triggers an immediate re-plan instead of waiting for the next timed
        // refresh.
        cpuAgentBrain.OnMoveFinish += onMoveFinish;

        StartCoroutine(coRunAutoRefreshPath());
    }

    /// <summary>
    /// ナビメッシュ・エージェント処理を 無効にする
    /// </summary>
    public void DeactivateAgent()
    {
        // The refresh loop checks Running after each wait and ends once it is false.
        Running = false;
        cpuAgentBrain.Dispose();
        cpuAgentBrain = null;
        playerUnit = null;
    }

    public void OnEnable()
    {
        // Fetched on every enable, so the NavMeshAgent component must sit on this same object.
        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.updatePosition = true;
    }

    /// <summary>
    /// アクティブ解除
    /// </summary>
    public void Deactive()
    {
        DeactivateAgent();
    }

    /// <summary>
    /// ナビメッシュ・エージェント処理
    /// </summary>
    IEnumerator coRunAutoRefreshPath()
    {
        while (Running)
        {
            // While the brain is disabled, the loop keeps waiting but does not re-plan.
            if (navMeshAgent != null && cpuAgentBrain.IsEnable)
            {
                RenewAction();
            }
            // The wait length is read from the brain on each pass, so it can change between
            // passes.
            yield return new WaitForSeconds(CpuAgentBrain.GetRefreashThinkTime());
        }
    }

    /// <summary>
    /// アクションの更新
    /// </summary>
    void RenewAction()
    {
        // Skipped while an earlier refresh is still pending; refreshPathAsync releases the lock
        // when it ends.
        if (!isSetDestinationLock)
        {
            isSetDestinationLock = true;
            var moveTargetPosition = cpuAgentBrain.DecideTargetAction();
            // Not awaited; errors are caught and logged inside refreshPathAsync.
            refreshPathAsync(playerUnit.Rigidbody.position, moveTargetPosition);
        }
    }

    async System.Threading.Tasks.Task refreshPathAsync(Vector3 startPos, Vector3 targetPos)
    {
        try
        {
            // Turning the agent off and on places it at startPos directly, so the path starts from
            // the player's current position.
            navMeshAgent.enabled = false;
            transform.position = startPos;
            navMeshAgent.enabled = true;

            if (navMeshAgent.pathStatus == NavMeshPathStatus.PathInvalid)
            {
                isSetDestinationLock = false;
            }
            else
            {
                navMeshAgent.ResetPath();
            }

            // Only x and z are compared. A start of (0,0,0) and a target of (0.05,3,0.08) count as
            // the same spot, and no path is requested.
            Vector3 resVec = startPos - targetPos;

            // 移動先位置がCPUの位置と同じ場合はパスの作成ができない
            if (Mathf.Abs(resVec.x) <= 0.1f &&
                Mathf.Abs(resVec.z) <= 0.1f)
            {
                isSetDestinationLock = false;
                return;
            }
            else
            {
                if (cpuAgentBrain.IsEnable && cpuAgentBrain.IsPathCalcEnable())
                {
                    await ASyncExceptionCatch.Await(waitStartCalcPath());

                    bool isCorrect = navMeshAgent.SetDestination(targetPos);

                    // Corners are read only after pathPending clears, so the path is complete when
                    // it reaches the brain.
                    await ASyncExceptionCatch.Await(waitCompletePathPending());
                    if (isCorrect && navMeshAgent.path.status != NavMeshPathStatus.PathInvalid)
                    {
                        cpuAgentBrain.SetCorners(transform.position, navMeshAgent.path.corners, navMeshAgent.nextOffMeshLinkData);
                    }
                    else
                    {
                        // A null corner list tells the brain that no usable path was found for
                        // this target.
                        cpuAgentBrain.SetCorners(transform.position, null, navMeshAgent.nextOffMeshLinkData);
                    }
                }
            }

        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        // Reached after normal completion or a logged exception. The same-position branch returns
        // earlier and clears the lock itself.
        isSetDestinationLock = false;
    }

    /// <summary>
    /// パス計算がスタートできるかチェックを行うFunc
    /// </summary>
    async System.Threading.Tasks.Task waitStartCalcPath()
    {
        var output = playerUnit.Player.StateBehaviour.Output;
        var shareData = playerUnit.Player.StateBehaviour.ShareData;
        // ジャンプアニメーションが終わる３秒間だけ待つ
        float remainWaitTime = 3.0f;
        while ((output.animationState == PlayerCharaStateKey.STATE_HASH_JUMP ||
               output.animationState == PlayerCharaStateKey.STATE_HASH_HIJUMP ||
               output.animationState == PlayerCharaStateKey.STATE_HASH_BIGJUMP ||
               shareData.gimmickMotion == ChaseGame.GameConstants.GimmickMotionType.BigJump)
               && remainWaitTime > 0.0f)
        {
            // The three-second budget shrinks by frame delta time, while the loop polls every 16
            // ms.
            remainWaitTime -= Time.deltaTime;
            await System.Threading.Tasks.Task.Delay(16);
        }
    }

    /// <summary>
    /// パス計算が終わるまでチェックを行うFunc
    /// </summary>
    async System.Threading.Tasks.Task waitCompletePathPending()
    {
        // Polling also stops if the agent reference becomes null.
        while (navMeshAgent != null && navMeshAgent.pathPending)
            await System.Threading.Tasks.Task.Delay(16);
    }

    public void UpdateInput()
    {
        if (playerUnit != null && playerUnit.Rigidbody != null && transform != null)
        {
            // Keeps this object, and with it the NavMeshAgent, raycasts and triggers, at the
            // player's position each frame.
            transform.position = playerUnit.Rigidbody.position;
            DoActionByObjectInFrontOfChara();
            DoActionOnOffmeshLink();
            // Brain input runs after this frame's action requests.
            cpuAgentBrain.UpdateInput(playerUnit.Rigidbody.position, playerUnit.Rigidbody.rotation);
        }
    }

    public void RenewThinkLevel(int currentTurnTime)
    {
        // A level of 0 or less is not renewed by elapsed time; area costs are refreshed either
        // way.
        if (cpuAgentBrain.ThinkLevel > 0)
        {
            cpuAgentBrain.RenewThinkLevel(currentTurnTime);
        }
        RenewAreaCost();
    }

    public void ForceChangeThinkLevel(int level)
    {
        // The manager passes -1 to release a forced level, and costs then follow the brain's
        // resulting level.
        cpuAgentBrain.ForceChangeThinkLevel(level);
        RenewAreaCost();
    }

    void onMoveFinish()
    {
        RenewAction();
    }

    /// <summary>
    /// カスタムプロパティの設定で行うCPUの行動
    /// キャラの放つレイで障害物を検知するタイプ
    /// カスタムパラメータはCPU専用
    /// </summary>
    void DoActionByObjectInFrontOfChara()
    {
        const float BLOCK_DIST = 1.0f;
        var origin = transform.position;
        var direction = playerUnit.Rigidbody.transform.forward;
        // Only colliders on physics layers 9 and 22 are tested.
        int mask = (1 << 9) | (1 << 22);

        RaycastHit[] hits;
        // The upper ray starts slightly above waist height and tilts upward, finding obstacles
        // within 1.0 units to slide under or break.
        origin.y = transform.position.y + 0.1f + 0.75f; // キャラの腰当たり
        direction.y = 0.2f;
        hits = Physics.RaycastAll(origin, direction, BLOCK_DIST, mask);
        foreach (var hit in hits)
        {
            if (hit.collider.CompareTag("NeedSliding"))
            {
                cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Sliding);
            }
            else if (hit.collider.CompareTag("BreakableObject"))
            {
                cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Breaking);
            }
        }

        // The lower ray starts slightly lower and tilts downward, finding obstacles to jump over.
        origin.y = transform.position.y - 0.1f + 0.75f; // キャラの腰当たり
        direction.y = -0.2f;

        hits = Physics.RaycastAll(origin, direction, BLOCK_DIST, mask);
        foreach (var hit in hits)
        {
            if (hit.collider.CompareTag("NeedJump"))
            {
                cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Jump);
            }
        }
    }

    /// <summary>
    /// オフメッシュリンク関連の行動
    /// </summary>
    void DoActionOnOffmeshLink()
    {
        var offMeshData = navMeshAgent.nextOffMeshLinkData;
        if (!offMeshData.activated)   // 次のリンクが有効でなければ何もしない
        {
            return;
        }

        //カスタムオブジェクト
        Vector3 linkPos = offMeshData.startPos;  // 次のリンクに入る直前の座標
        linkPos.y = 0.0f;  // 高さ関係ないので0に 

        var nowPos = playerUnit.Rigidbody.position;
        nowPos.y = 0.0f;  // 高さ関係ないので0に

        const float HIT_DIST = 0.5f;        // 距離0.5なら触ったと判定する距離
        // A link start of (3,2,4) and a player at (3.3,0,4.2) give a horizontal distance of about
        // 0.36, under 0.5. In that case the link object's tag picks the action, but only manual
        // links with an OffMeshLink component qualify.
        if (Vector3.Magnitude(linkPos - nowPos) < HIT_DIST
        && offMeshData.linkType == OffMeshLinkType.LinkTypeManual
        && offMeshData.offMeshLink != null)
        {
            // Linkオブジェクトに付いているTag判定
            DoActionByObjectTag(offMeshData.offMeshLink.gameObject);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Runs every physics step while inside a trigger, so the action is requested for as long
        // as contact lasts.
        DoActionByObjectTag(other.gameObject);
    }

    void DoActionByObjectTag(GameObject obj)
    {
        // Same requests as the raycast checks; tags other than these three are ignored.
        if (obj.tag == "NeedJump")
        {
            cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Jump);
        }
        else if (obj.tag == "NeedSliding")
        {
            cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Sliding);
        }
        else if (obj.tag == "BreakableObject")
        {
            cpuAgentBrain?.RequestAction(CpuAgentBrain.InputAction.Breaking);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        EffectedByObjectTag(other.tag, true);
    }

    void OnTriggerExit(Collider other)
    {
        EffectedByObjectTag(other.tag, false);
    }

    void EffectedByObjectTag(string tag, bool isEnter)
    {
        // Entering two HideBody colliders raises one true event and sets the count to 2. Leaving
        // one drops it to 1. Leaving the other reaches 0, raises a false event and removes the
        // entry.
        if (effectCountDictionary.ContainsKey(tag))
        {
            effectCountDictionary[tag] += isEnter ? 1 : -1;
            if (effectCountDictionary[tag] <= 0)
            {
                InvokeTouchAreaEvent(tag, false);
                effectCountDictionary.Remove(tag);
            }
        }
        else
        {
            // An exit for a tag with no recorded enter is ignored.
            if (isEnter)
            {
                InvokeTouchAreaEvent(tag, true);
                effectCountDictionary.Add(tag, 1);
            }
        }
    }

    void InvokeTouchAreaEvent(string tag, bool enable)
    {
        // スクリプトにすだれ（看板）に触れた時のイベントを登録できる
        if (tag == "HideBody")
        {
            // Reports this player's entry number with the Lost sight state, true on entering the
            // area and false on leaving it.
            OnTouchEffectArea?.Invoke(playerUnit.EntryNumber, ICpuSituationData.PlayerSightState.Lost, enable);
        }
    }

    void RenewAreaCost()
    {
        // The mask includes every listed area except NotWalkable, which is bits 0 and 2 to 8, a
        // value of 509.
        var walkable = 1 << (int)(NavemeshAreaType.Walkable);
        var walkableMask = walkable;
        walkableMask |= 1 << (int)(NavemeshAreaType.Jump);
        walkableMask |= 1 << (int)(NavemeshAreaType.NeedJump);
        walkableMask |= 1 << (int)(NavemeshAreaType.OpenPlace);
        walkableMask |= 1 << (int)(NavemeshAreaType.NeedSliding);
        walkableMask |= 1 << (int)(NavemeshAreaType.BigJumpPoint);
        walkableMask |= 1 << (int)(NavemeshAreaType.Water);
        walkableMask |= 1 << (int)(NavemeshAreaType.Sea);
        navMeshAgent.areaMask = walkableMask;

        // These defaults stay for levels outside 1 to 9, such as 0 or -1.
        float costNeedJump = 12.5f;
        float costOpenPlace = 10.0f;

        // Higher levels make jump areas cheaper and open places more costly. Level 1 uses 50 and
        // 5, while level 8 uses 8 and 12.
        switch (cpuAgentBrain.ThinkLevel)
        {
            case 1:
                costNeedJump = 50.0f;
                costOpenPlace = 5.0f;
                break;
            case 2:
                costNeedJump = 50.0f;
                costOpenPlace = 6.0f;
                break;
            case 3:
                costNeedJump = 40.0f;
                costOpenPlace = 7.0f;
                break;
            case 4:
                costNeedJump = 25.0f;
                costOpenPlace = 8.0f;
                break;
            case 5:
                costNeedJump = 15.0f;
                costOpenPlace = 10.0f;
                break;
            case 6:
            case 7:
                costNeedJump = 10.0f;
                costOpenPlace = 11.0f;
                break;
            case 8:
            case 9:
                costNeedJump = 8.0f;
                costOpenPlace = 12.0f;
                break;
        }
        // Costs are written while the current path status is valid. Otherwise only the mask
        // changes.
        if (navMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid)
        {
            var costIndex = NavMesh.GetAreaFromName("NeedJump");
            navMeshAgent.SetAreaCost(costIndex, costNeedJump);
            costIndex = NavMesh.GetAreaFromName("NeedSliding");
            // NeedSliding areas get the same cost as NeedJump areas.
            navMeshAgent.SetAreaCost(costIndex, costNeedJump);
            costIndex = NavMesh.GetAreaFromName("OpenPlace");
            navMeshAgent.SetAreaCost(costIndex, costOpenPlace);
        }
    }
}
