/*
 * Loads a named stage and then finds the stage's scene objects, exposing them through read-only
 * properties. LoadStage starts a coroutine that waits for the stage loader's completion callback.
 * It then starts one discovery coroutine per kind of object, all running in parallel, and each one
 * bumps a shared counter when it finishes. Once every coroutine has reported, the outer walls are
 * made taller, a ceiling collider is added and IsLoaded turns true, so callers wait on IsLoaded
 * before reading the properties. Most ordered collections give each object an id equal to its
 * position after sorting by hierarchy sibling index.
 */
using ChaseGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>今のシーンにあるステージの情報を提供するクラス</summary>
public class NetworkingStage : MonoBehaviour, ISyncStageObjects
{
    /// <summary>
    /// Turns true only after every discovery coroutine has reported and the ceiling is built, and
    /// turns false again in OnDestroy.
    /// </summary>
    private bool _isStageLoaded = false;
    private string _stageName = string.Empty;
    /// <summary>
    /// Created by coStagePresenter, so it is null before that coroutine runs and again after
    /// OnDestroy.
    /// </summary>
    private NetworkingStagePresenter stagePresenter;
    public string StageName => _stageName;
    public bool IsLoaded => _isStageLoaded;
    /// <summary>
    /// Each of these properties stays null until its coroutine assigns it. ItemBoxes,
    /// SwitchedShutters, SyncSwitches, StageEffectAreas and SyncBattleItemObject are not assigned
    /// at all when the scene has none of that object, so they are null rather than empty.
    /// </summary>
    public IStageBoundData StageBoundData { get; private set; }
    public System.Collections.Generic.List<Transform> ChaserRespawnTransformList { get; private set; }
    public System.Collections.Generic.List<Transform> GetterRespawnTransformList { get; private set; }
    public RespawnPointList GetterRespawnList { get; private set; }
    public RespawnPointList ChaserRespawnList { get; private set; }
    public IChargePoint[] ChargePoints { get; private set; }
    public ICheckPoint[] CheckPoints { get; private set; }
    public IItemBox[] ItemBoxes { get; private set; }
    public IBigJumpPoint[] BigJumpPoints { get; private set; }
    public IWarpPointParent[] WarpPointParents { get; private set; }
    public ISwitchedShutter[] SwitchedShutters { get; private set; }
    public ISyncStageObjectAnimator[] SyncSwitches { get; private set; }

    public IStageEffectArea[] StageEffectAreas { get; private set; }

    public IEscapeButton EscapeButton { get; private set; }

    public ITurnedGameObjectRoot TurnedGameObjectRoot { get; private set; }

    public IPineBombDataStore PineBombDataStore { get; private set; }
    public IKagikoAoEDataStore KagikoAoEDataStore { get; private set; }
    public IAilesMauditasDataStore AilesMauditasDataStore { get; private set; }
    public IMiyomiChokureiDataStore MiyomiChokureiDataStore { get; private set; }
    public IKurehaIssenDataStore KurehaIssenDataStore { get; private set; }
    public IChiamoHeavenWingsDataStore ChiamoHeavenWingsDataStore { get; private set; }
    public ITsubakiInvideDataStore TsubakiInvideDataStore { get; private set; }
    public IJoukaSlashDataStore JoukaSlashDataStore { get; private set; }
    public IMirokuThunderboltDataStore MirokuThunderboltDataStore { get; private set; }
    public IThrowSakuraMochiDataStore ThrowSakuraMochiDataStore { get; private set; }
    public IWaterMelonLandMineDataStore WaterMelonLandMineDataStore { get; private set; }
    public IBotanEquipGhostDataStore BotanEquipGhostDataStore { get; private set; }
    public ISyncBattleItemObject SyncBattleItemObject { get; private set; }

    public ICpuManager CpuManager { get; private set; }


    /// <summary>ステージページをロードする</summary>
    /// <param name="stageName">StreamingAssetsからステージ名を指定する</param>
    public void LoadStage(string stageName)
    {
        // Returns at once. Completion is signalled only through IsLoaded, and each call starts its
        // own coroutine that writes the same properties.
        StartCoroutine(coLoadStage(stageName));
    }

    /// <summary>役が変化（オニ↔ヒト）</summary>
    public void Change(GameConstants.Role teamRole)
    {
        // Needs stagePresenter, which coStagePresenter creates during loading. A call before that
        // step throws NullReferenceException.
        stagePresenter.Change(teamRole);
    }

    /// <summary>
    /// Does not do the counting. The post-increment in each caller's argument is evaluated before
    /// this call, so completion tracking works whatever this body does.
    /// </summary>
    private void endCallCountLog(int count)
    {
    }

    /// <summary>ステージに必要なものたちを探してくる、処理時間が掛かるので終了と呼び出し側で待機するようにする</summary>
    /// <param name="stageName">ステージ名</param>
    private IEnumerator coLoadStage(string stageName)
    {
        Debug.Log($"{this.GetType()} coLoadStage enter stageName:{stageName}");
        // Set before loading begins, so StageName is already readable while the load is still in
        // progress.
        _stageName = stageName;
        var iStageLoader = StageLoader.CreateInstance();
        bool isLoaded = false;
        // ロード
        iStageLoader.Load(stageName
            , () =>
            {
                isLoaded = true;
            }
        );
        // Resumes only after the loader invokes the callback above, which sets the captured local
        // flag.
        yield return new WaitUntil(() => isLoaded);
        Debug.Log($"{this.GetType()} stage loaded");

        // Every lambda below captures this one local. Each coroutine calls its end callback once
        // when it finishes, so with the 27 coroutines listed the wait below ends when the count
        // reaches 27.
        int endCallCount = 0;
        // StartCoroutine runs each coroutine up to its first yield right away. A coroutine that
        // exits early, such as coItemBox with no boxes, increments the counter while this array is
        // still being built. That is fine because the comparison uses the finished array's Length.
        Coroutine[] coroutines = {
            StartCoroutine(coStageObject(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coRespawnPoint(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coChargePoint(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coCheckPoint(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coItemBox(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coBigJumpPoint(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coWarpPoint(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coSwitchedShutter(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coSyncSwitches(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coStageEffectAreas(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coEscapeButton(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coStagePresenter(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coTurnedGameObject(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coPineBombDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coKagikoAoEDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coAilesMauditasDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coMiyomiChokureiDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coKurehaIssenDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coBotanEquipGhostDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coChiamoHeavenWingsDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coTsubakiInvideDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coJoukaSlashDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coMirokuThunderboltDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coThrowSakuraMochi(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coWaterMelonLandMine(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coSyncItemObjectDataStore(() =>{endCallCountLog(endCallCount++);})),
            StartCoroutine(coCpuManager(() => endCallCountLog(endCallCount++)))
        };
        // Checked once per frame. If any coroutine throws before its end call, the count stays
        // below the array length and IsLoaded never turns true.
        yield return new WaitWhile(() => endCallCount < coroutines.Length);
        // Runs only after all discovery is done and before the loaded flag is raised, so the
        // ceiling already exists when callers see IsLoaded.
        MakeCeiling();
        _isStageLoaded = true;
        Debug.Log($"{this.GetType().ToString()} coLoadStage leave");
    }

    /// <summary>探してくるもの</summary>
    private IEnumerator coStageObject(System.Action endCall)
    {
        // FindObjectOfType returns null when no active instance exists, so StageBoundData may be
        // null.
        StageBoundData = FindObjectOfType<StageBoundData>();
        yield return null;
        endCall();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coRespawnPoint(System.Action endCall)
    {
        // Requires an active object named RespawnPoints; without one, Find returns null and the
        // next call throws, so this coroutine never reports.
        var respawnPoints = GameObject.Find("RespawnPoints").GetComponentsInChildren<RespawnPoint>();
        ChaserRespawnTransformList = new System.Collections.Generic.List<Transform>();
        GetterRespawnTransformList = new System.Collections.Generic.List<Transform>();
        foreach (var respawnPoint in respawnPoints)
        {
            // Only the Chaser and Getter users are sorted into lists; a point with any other user
            // value is skipped.
            switch (respawnPoint.GetUser)
            {
                case RespawnPoint.User.Chaser:
                    ChaserRespawnTransformList.Add(respawnPoint.transform);
                    break;
                case RespawnPoint.User.Getter:
                    GetterRespawnTransformList.Add(respawnPoint.transform);
                    break;
            }
            // Yields one frame per point, so 10 points take at least 10 frames before this
            // coroutine reports.
            yield return null;
        }
        // Optional child objects found by path; when either is missing, its RespawnPointList
        // property keeps its previous value.
        var GetterRespawnListObject = GameObject.Find("RespawnPoints/Hito");
        if (GetterRespawnListObject != null)
        {
            GetterRespawnList = GetterRespawnListObject.GetComponent<RespawnPointList>();
        }
        var ChaserRespawnListObject = GameObject.Find("RespawnPoints/Oni");
        if (ChaserRespawnListObject != null)
        {
            ChaserRespawnList = ChaserRespawnListObject.GetComponent<RespawnPointList>();
        }
        Debug.Log($"{GetType()} cRP:{ChaserRespawnTransformList.Count} gRP:{GetterRespawnTransformList.Count}");
        yield return null;
        endCall();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coChargePoint(System.Action endCall)
    {
        // Sorting by sibling index makes the ids follow hierarchy order. For example, points at
        // sibling indices 4, 1 and 7 get ids 1, 0 and 2.
        var sortedCP = FindObjectsOfType<ChargePoint>()
                        .OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
        for (int i = 0; i < sortedCP.Length; i++)
            sortedCP[i].SetId = i;
        ChargePoints = sortedCP;
        yield return null;
        endCall?.Invoke();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coItemBox(System.Action endCall)
    {
        var itemBoxs = FindObjectsOfType<ItemBox>();
        // With no boxes, the end callback fires before any yield, and ItemBoxes is left as it was.
        if (itemBoxs.Length == 0)
        {
            endCall?.Invoke();
            yield break;
        }
        var sortedIBs = itemBoxs
                        .OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
        for (int i = 0; i < sortedIBs.Length; i++)
            sortedIBs[i].BoxId = i;
        ItemBoxes = sortedIBs;
        yield return null;
        endCall?.Invoke();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coCheckPoint(System.Action endCall)
    {
        string log = "CheckPoints : ";
        var checkPoints = FindObjectsOfType<CheckPointMlapi>();
        // Sorted by sibling index, and each point's id is its position in that order; the loop
        // yields one frame per point.
        var sortedCP = checkPoints.OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
        CheckPoints = sortedCP;
        for (int i = 0; i < CheckPoints.Length; i++)
        {
            CheckPoints[i].SetId = i;
            log += $"{sortedCP[i].transform.GetSiblingIndex()} ";
            yield return null;
        }
        yield return null;
        endCall();
    }
    /// <summary>
    /// Sorts big jump points by sibling index and stores them. No ids are assigned here.
    /// </summary>
    private IEnumerator coBigJumpPoint(System.Action endCall)
    {
        string log = "BigJumpPoint : ";
        var bigJumpPoints = FindObjectsOfType<BigJumpPoint>();
        var sortedBJPS = bigJumpPoints.OrderBy(b => b.transform.GetSiblingIndex()).ToArray();
        BigJumpPoints = sortedBJPS;
        for (int i = 0; i < BigJumpPoints.Length; i++)
        {
            log += $"{sortedBJPS[i].transform.GetSiblingIndex()} ";
            yield return null;
        }
        yield return null;
        endCall();
    }

    private IEnumerator coWarpPoint(System.Action endCall)
    {
        var warpPointWrappers = FindObjectsOfType<WarpPointParent>();
        var sortedWarpPointWrappers = warpPointWrappers.OrderBy(w => w.transform.GetSiblingIndex()).ToArray();

        // Sized from the sorted wrappers, so index i lines up with the wrapper whose id is set to
        // i.
        WarpPointParents = new IWarpPointParent[sortedWarpPointWrappers.Length];

        for (int i = 0; i < WarpPointParents.Length; i++)
        {
            var warpPointWrapper = sortedWarpPointWrappers[i];
            warpPointWrapper.Id = i;
            WarpPointParents[i] = warpPointWrapper;
            // Runs on each wrapper in sorted order before the second loop below reads its warp
            // points back.
            warpPointWrapper.SetWarpPointMlapis();
            yield return null;
        }
        string log = "WarpPoint : ";
        // Runs only after SetWarpPointMlapis has been called on every parent in the loop above.
        foreach (var warpPointParent in WarpPointParents)
        {
            var warpPoints = warpPointParent.GetWarpPointMlapis();
            foreach (var warpPoint in warpPoints)
            {
                log += $"[{warpPointParent.Id}] ";
            }
        }
        yield return null;
        endCall();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coSwitchedShutter(System.Action endCall)
    {
        var shutters = FindObjectsOfType<SwitchedShutter>();
        if (shutters.Length != 0)
        {
            // Sorts by the parent's sibling index, so every shutter must have a parent transform.
            // Shutters under the same parent keep the order FindObjectsOfType returned them in,
            // because OrderBy is a stable sort.
            var sortedShutters = shutters.OrderBy(ss => ss.transform.parent.GetSiblingIndex()).ToArray();
            SwitchedShutters = sortedShutters;
            for (int i = 0; i < SwitchedShutters.Length; i++)
            {
                SwitchedShutters[i].Id = i;
            }
        }
        yield return null;
        endCall?.Invoke();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coSyncSwitches(System.Action endCall)
    {
        var animators = FindObjectsOfType<SyncStageObjectAnimator>();
        if (animators != null && animators.Length != 0)
        {
            // Like the shutters, sorting uses the parent's sibling index, and the ids are
            // positions 0 to n-1 in that order.
            var sortedAnimators = animators.OrderBy(ss => ss.transform.parent.GetSiblingIndex()).ToArray();
            SyncSwitches = sortedAnimators;
            for (int i = 0; i < SyncSwitches.Length; i++)
            {
                SyncSwitches[i].Id = i;
            }

        }
        yield return null;
        endCall?.Invoke();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coStageEffectAreas(System.Action endCall)
    {
        var effectAreas = FindObjectsOfType<StageEffectArea>();
        if (effectAreas != null)
        {
            if (effectAreas.Length != 0)
            {
                // Ids are assigned before the array is published, so StageEffectAreas is never
                // seen holding areas without ids.
                var sortedEffectAreas = effectAreas.OrderBy(area => area.transform.parent.GetSiblingIndex()).ToArray();
                for (int i = 0; i < sortedEffectAreas.Length; i++)
                {
                    sortedEffectAreas[i].Id = i;
                }
                StageEffectAreas = sortedEffectAreas;
            }
        }
        yield return null;
        endCall?.Invoke();
    }
    /// <summary>探してくるもの</summary>
    private IEnumerator coEscapeButton(System.Action endCall)
    {
        var escapeButton = FindObjectOfType<EscapeButton>();
        EscapeButton = escapeButton;
        yield return null;
        endCall();
    }
    /// <summary>シーンの変化を受け取るもの(演出や地形の出現消失)</summary>
    private IEnumerator coStagePresenter(System.Action endCall)
    {
        var stageEnvSwitcher = FindObjectOfType<StageEnvSwitcher>();
        var volume = FindObjectOfType<Volume>();
        // stage演出
        stagePresenter = new NetworkingStagePresenter(stageEnvSwitcher, volume);
        yield return null;
        // Applies the Chaser role one frame after construction, so the stage starts in that
        // presentation until Change is called.
        stagePresenter.Change(GameConstants.Role.Chaser);
        endCall();
    }
    private IEnumerator coTurnedGameObject(Action endCall)
    {
        var turnedGameObjectRoot = FindObjectOfType<TurnedGameObjectRoot>();
        TurnedGameObjectRoot = turnedGameObjectRoot;
        yield return null;
        endCall();
    }

    /// <summary>
    /// This and the finders that follow have the same shape: look up one active instance, store it
    /// (null if absent), wait a frame, then report.
    /// </summary>
    private IEnumerator coPineBombDataStore(Action endCall)
    {
        var pineBombDataStore = FindObjectOfType<PineBombDataStore>();
        PineBombDataStore = pineBombDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coKagikoAoEDataStore(Action endCall)
    {
        var kagikoAoEDataStore = FindObjectOfType<KagikoAoEDataStore>();
        KagikoAoEDataStore = kagikoAoEDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coAilesMauditasDataStore(Action endCall)
    {
        var ailesMauditasDataStore = FindObjectOfType<AilesMauditesDataStore>();
        AilesMauditasDataStore = ailesMauditasDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coMiyomiChokureiDataStore(Action endCall)
    {
        var miyomiChokureiDataStore = FindObjectOfType<MiyomiChokureiDataStore>();
        MiyomiChokureiDataStore = miyomiChokureiDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coKurehaIssenDataStore(Action endCall)
    {
        var kurehaIssenDataStore = FindObjectOfType<KurehaIssenDataStore>();
        KurehaIssenDataStore = kurehaIssenDataStore;
        yield return null;
        endCall();
    }

    private IEnumerator coBotanEquipGhostDataStore(Action endCall)
    {
        var botanEquipGhostDataStore = FindObjectOfType<BotanEquipGhostDataStore>();
        BotanEquipGhostDataStore = botanEquipGhostDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coChiamoHeavenWingsDataStore(Action endCall)
    {
        var chiamoHeavenWingsDataStore = FindObjectOfType<ChiamoHeavenWingsDataStore>();
        ChiamoHeavenWingsDataStore = chiamoHeavenWingsDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coTsubakiInvideDataStore(Action endCall)
    {
        var tsubakiInvideDataStore = FindObjectOfType<TsubakiInvideDataStore>();
        TsubakiInvideDataStore = tsubakiInvideDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coJoukaSlashDataStore(Action endCall)
    {
        var joukaSlashDataStore = FindObjectOfType<JoukaSlashDataStore>();
        JoukaSlashDataStore = joukaSlashDataStore;
        yield return null;
        endCall();
    }

    private IEnumerator coMirokuThunderboltDataStore(Action endCall)
    {
        var mirokuThunderboltDataStore = FindObjectOfType<MirokuThunderboltDataStore>();
        MirokuThunderboltDataStore = mirokuThunderboltDataStore;
        yield return null;
        endCall();
    }
    private IEnumerator coThrowSakuraMochi(Action endCall)
    {
        var throwSakuraMochi = FindObjectOfType<ThrowSakuraMochiDataStore>();
        ThrowSakuraMochiDataStore = throwSakuraMochi;
        yield return null;
        endCall();
    }
    private IEnumerator coWaterMelonLandMine(Action endCall)
    {
        var waterMelonLandMine = FindObjectOfType<WaterMelonLandMineDataStore>();
        WaterMelonLandMineDataStore = waterMelonLandMine;
        yield return null;
        endCall();
    }
    private IEnumerator coSyncItemObjectDataStore(Action endCall)
    {
        var syncItemObject = FindObjectOfType<SyncBattleItemObject>();
        // When the object is absent, the coroutine reports at once without yielding and leaves
        // SyncBattleItemObject unchanged.
        if (syncItemObject == null)
        {
            endCall?.Invoke();
            yield break;
        }
        SyncBattleItemObject = syncItemObject;
        yield return null;
        endCall();
    }
    private IEnumerator coCpuManager(Action endCall)
    {
        var cpuManager = FindObjectOfType<CpuManager>();
        CpuManager = cpuManager;
        yield return null;
        endCall?.Invoke();
    }

    private void MakeCeiling()
    {
        // Candidate root names are tried in order, and the first active object found wins.
        string[] names = { "DontEntryObjects", "MdlNoEntryOsaka" };
        GameObject rootOfOutsideWall = null;

        foreach (var name in names)
        {
            rootOfOutsideWall = GameObject.Find(name);
            if (rootOfOutsideWall != null) break;
        }

        if (rootOfOutsideWall == null)
        {
            // Logs an error and returns without building a ceiling, but the load still completes
            // and IsLoaded still becomes true.
            Debug.LogError("外壁の当たりルートオブジェクトが見つからない");
            return;
        }

        // YScaleを３倍に
        var outsideWallChildren = rootOfOutsideWall.GetComponentsInChildren<Collider>();
        // Scales per collider component and not per object. A transform with two colliders, or one
        // nested under another collider's transform, ends up more than 3 times taller; for
        // example, a parent and a child each scaled by 3 make the child 9 times taller in the
        // world.
        foreach (var child in outsideWallChildren)
        {
            child.transform.localScale = new Vector3(
                child.transform.localScale.x,
                child.transform.localScale.y * 3,
                child.transform.localScale.z);
        }

        // 天井
        var elevation = 30f;
        // The BoxCollider is added during construction, so GetComponent below finds it.
        var ceilingObject = new GameObject("ceiling", typeof(BoxCollider));
        // SetParent keeps the world pose, and the position is then set in world space. The box
        // center sits at (0, 30.5, 0), so with a height of 1 its underside lies at y = 30.
        ceilingObject.transform.SetParent(rootOfOutsideWall.transform);
        ceilingObject.transform.position = new Vector3(0, elevation + 0.5f, 0);
        ceilingObject.layer = LayerMask.NameToLayer("StageObject");
        var col = ceilingObject.GetComponent<BoxCollider>();
        // The size is in the ceiling's local units, covering 150 by 150 around the world origin on
        // x and z.
        col.size = new Vector3(150, 1, 150);
    }
    /// <summary>ステージごとに変数を初期化する</summary>
    private void OnDestroy()
    {
        // Clears the listed references and the loaded flag, so code still holding this component
        // sees IsLoaded as false and null for these properties, not objects from the unloaded
        // stage.
        _isStageLoaded = false;
        StageBoundData = default;
        ChaserRespawnTransformList = default;
        GetterRespawnTransformList = default;
        GetterRespawnList = default;
        ChaserRespawnList = default;
        ChargePoints = default;
        CheckPoints = default;
        ItemBoxes = default;
        BigJumpPoints = default;
        WarpPointParents = default;
        SwitchedShutters = default;
        EscapeButton = default;
        TurnedGameObjectRoot = default;
        PineBombDataStore = default;
        KagikoAoEDataStore = default;
        AilesMauditasDataStore = default;
        MiyomiChokureiDataStore = default;
        CpuManager = default;
        stagePresenter = default;
    }

}
