/*
 * Drives the attract loop and decides when to hand over to a play session. CoMain loads master
 * data and, in Ea3 boot mode, runs the boot sequence. It plays DemoLogo, then repeats DemoTitle
 * and DemoMovie, with DemoLogo between rounds, until a card is read or the title reports GotoGame;
 * it then runs the security check and End. Update keeps the start lamps, the shop and network
 * message, card reads and credit events current. It sets cardUid and m_bCreditEvent, which
 * CoExcecScene forwards each frame to the running scene as requestQuit. Side coroutines refresh
 * server and ranking data at intervals and ping keepalives while the network is connecting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ChaseGame;
using ChaseGame.System;
using KAMUNITY;
using static KAMUNITY.AvsEa3;
using Newtonsoft.Json;
using TestModeSkeleton;
using UJKNET;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


// デモのルートシーン
// change demo scene
public class DemoRoot : SceneStackBase
{
    // 店舗情報
    [SerializeField]
    private DemoInformation m_Information;

    // イベント系
    bool m_bEnd = false;        // 終了

    bool    m_bCreditEvent;     ///< クレジット変更イベント発生
    /// <summary>
    /// Set once no coins remain, and never cleared in this class. While it is set, CheckCredit
    /// advances the timer and keeps CoinBlocker on.
    /// </summary>
    bool    m_SkillButtonBlink;
    /// <summary>
    /// Advances by frame time and wraps back by 2.0, so 1.9 plus 0.15 becomes 0.05.
    /// </summary>
    float   m_SkillButtonBlinkTimer;

    /// <summary>
    /// Null until Update sees the first card. After that CoMain leaves its loop, and End passes the
    /// value to UJKPlaySession.Startup.
    /// </summary>
    CardUid cardUid { get; set; }

    ulong   m_CreditPrev;           ///< クレジット現在値

    /// <summary>
    /// Status of the last scene run by CoExcecScene. CoMain reads it to choose between starting the
    /// game and returning to the logo.
    /// </summary>
    DemoSceneBase.Status statusScene;

    /// <summary>
    /// クレジット追加決定確認
    /// </summary>
    /// <returns>決定したらtrue</returns>
    public bool CheckCreditDecide() => (UJKPlaySession.CalcRemainCoin(UJKConsumeType.Coin) == 0) && (UJKIO.IsDecideTrigger() || m_Touch);

    /// <summary>
    /// Start availability from the previous frame, so the lamps change only when availability
    /// flips.
    /// </summary>
    bool m_EnablePlayPrev;
    PcbStatusMonitor m_PcbStatus;
    bool m_Touch;       ///< クレジット追加可能時のタッチ
    public bool IsSkip => m_bCreditEvent;

    private ContentsAssetLoadOperator<GameObject> developInfoPrefabAop = null;
    IEnumerator CoDebugInfo()
    {
        // The operator stays referenced after instantiation so OnDestroy can release the loaded
        // prefab.
        developInfoPrefabAop = ContentsAssetLoader.LoadSystemAsset<GameObject>("develop_info.prefab");
        yield return developInfoPrefabAop;
        GameObject.Instantiate(developInfoPrefabAop.resource, this.transform);
    }

    void Start()
    {
        m_PcbStatus = SingletonBehaviour<PcbStatusMonitor>.Instance;

        // クレジットイベントを無効にする
        m_bCreditEvent = false;

        cardUid = null;

        // クレジット取得関連
        CreditManager.Slot slot = CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0);
        // Starting credit is coin plus service for slot 0. Update compares later totals against it
        // to detect changes.
        m_CreditPrev = slot.coin + slot.service;

        UJKAudio.SetVolumeViaTestModeValue(true);
        UJKAudio.LoadSfx(UJKAudio.SfxKind.Bgm_Demo, () =>
        {
            Debug.Log("sfx load finish");
        });

        UJKAudio.LoadBgm("BGM_TITLE", () =>
        {
            Debug.Log("bgm load finish");
        });

        // These coroutines run side by side: the debug info load, keepalive monitoring, the scene
        // loop and server data refresh.
        StartCoroutine(CoDebugInfo());

        StartCoroutine(MonitoringNetworkDown());
        StartCoroutine(CoMain());
        StartCoroutine(CoGetServerData());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(developInfoPrefabAop != null)
        {
            developInfoPrefabAop.Release();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Once End has run, Update does nothing, so lamps and credit events are no longer touched.
        if (m_bEnd)
            return;

        // スタート可能か
        bool IsEnableStart = DemoRoot.IsEnableStart();

        // スタート可能状態の切り替わりチェック
        if (IsEnableStart && !m_EnablePlayPrev)
        {
            // 有効化に変わったらランプON
            UJKIO.SetBoolean(BooleanOutputType.SkillButtonLamp, true);
            // In free play the coin lamp stays off even when start is possible.
            UJKIO.SetBoolean(BooleanOutputType.CoinLamp, CreditManager.IsFreePlay() ? false : true);
        }
        else if (!IsEnableStart && m_EnablePlayPrev) {   // 無効になったらランプOFF
            UJKIO.SetBoolean(BooleanOutputType.SkillButtonLamp, false);
            UJKIO.SetBoolean(BooleanOutputType.CoinLamp, false);
        }
        m_EnablePlayPrev = IsEnableStart;
        UpdateInformation();
        CheckCredit();
        // スタート可能でない場合は入力チェックしない
        if (IsEnableStart)
        {
            // カード読み込みSE再生チェック
            CardUid current_uid = UJKIO.GetCardUid();
            // The first card read only plays a sound, records the uid and returns, so credit
            // checks are skipped for that frame. From then on CoExcecScene asks the running scene
            // to quit with ICCardTouch.
            if(cardUid == null && current_uid != null)
            {
                UJKAudio.PlaySfx("SFX_SYS_START1");
                cardUid = current_uid;
                return;
            }


            // クレジットイベント発生通知
            CreditManager.Slot slot = CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0);
            ulong current_credit = slot.coin + slot.service;
            if (m_CreditPrev != current_credit)
            {
                // 更新されていたらイベント通知
                m_bCreditEvent = true;
                m_CreditPrev = current_credit;
            }

            // クレジット追加確認
            if (CheckCreditDecide())
            {
                // A decide press or touch while no coins remain counts as a credit event even when
                // the credit total is unchanged.
                m_bCreditEvent = true;
            }
            
        }
        
    }

    void LateUpdate()
    {
        // Cleared every frame after Update, so a touch from OnPointerDown counts only until the
        // end of the frame.
        m_Touch = false;
    }

    void End()
    {
        // Lamps, sounds and volume mode are restored before the play session starts with the
        // recorded card. m_bEnd then stops further Update work.
        UJKIO.SetBoolean(BooleanOutputType.SkillButtonLamp, false);
        UJKIO.SetBoolean(BooleanOutputType.CoinLamp, true);
        UJKAudio.UnloadSfx(UJKAudio.SfxKind.Bgm_Demo);
        UJKAudio.SetVolumeViaTestModeValue(false);
        UJKAudio.UnloadBgm("BGM_TITLE");
        UJKPlaySession.Startup(cardUid);

        Exit();
        m_bEnd = true;
    }
    #region 処理

    // スタート可能条件
    public static bool IsEnableStart()
    {
        // Start needs an open shop, a connected network and the pp status at RUN. Any failing
        // check returns false.
        var pcb = PcbStatusMonitor.Instance;
        if (pcb.isShopClosed)
            return false;

        if (pcb.eaStatus != AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK)
            return false;

        if (pcb.ppStatus != AvsTypes.EA3_PP_STATUS.EA3_PP_STATUS_RUN)
			return false;

		return true;
    }

    IEnumerator CoMain()
    {
		// マスターデータ読み込み
		MasterDataManager.LoadMasterData();

        if (KamunityInstance.isEa3Boot)
        {
            bool isError = false;
            // ブートシーケンス
            yield return PcbControl.CoBoot((bool _isError) => isError = _isError);
        }

        // ゲーム稼働時間を置き換え
        CabinetManager.Book.Data.SetTotalActiveTime();

        // ロゴ
        yield return CoExcecScene("DemoLogo");

        // Counts movie runs so DemoMovie cycles its label sets; the third run passes 2.
        int enterDemoMovieCount = 0;

        // loop
        while (true)
        {
            // A card read during the logo or the movie ends the loop before the next title.
            if (cardUid != null)
                break;

            // タイトル
            yield return CoExcecScene("DemoTitle");
            if (statusScene == DemoSceneBase.Status.GotoGame)
                break;

            // Credit events seen during the title are dropped unless the title returned GotoGame,
            // so only new events cut the movie short.
            m_bCreditEvent = false;

            if (cardUid != null)
                break;

            // ムービー
            yield return CoExcecScene("DemoMovie", enterDemoMovieCount);
            enterDemoMovieCount++;

            // When the movie was quit, the logo, time update and asset cleanup are skipped, and
            // the loop goes straight to the title or breaks on a card.
            if (statusScene != DemoSceneBase.Status.FinishQuit)
            {
                // 稼働時間更新
                CabinetManager.Book.Data.SetTotalActiveTime();

                // ロゴに戻る
                yield return CoExcecScene("DemoLogo");

                yield return Resources.UnloadUnusedAssets();
                GC.Collect();
            }
        }

        SecurityCheck();
        End();
    }

    IEnumerator CoGetServerData()
    {
        // Fetches at once only if the last update is over 30 minutes old. After that, every 30 to
        // 39 minutes, because the int Random.Range excludes 10; for example m = 35 waits 2100
        // seconds.
        if(SystemDataManager.Instance.LsatUpdateSpan.TotalMinutes > 30)
            yield return CoGetSystemData();

        while (true)
        {
            var m = 30 + UnityEngine.Random.Range(0, 10);
            yield return new WaitForSeconds(m * 60);
            yield return CoGetSystemData();
        }
    }

    IEnumerator CoGetSystemData()
    {
        var sdm = SystemDataManager.Instance;

        var end = false;
        // One callback serves both requests. It only sets end and ignores the result, and end is
        // reset before the ranking request.
        Action<SystemDataManager.Result> finish = (_res) => end = true;
        sdm.GetSystemData(finish);

        yield return new WaitWhile(() => end == false);

        // Ranking data is requested only when an open ranking exists. Otherwise it is cleared, so
        // DemoMovie later sees no ranking.
        if(sdm.OpenRanking != null)
        {
            end = false;
            RankingDataManager.Instance.GetRankingData(sdm.OpenRanking.ranking_id, finish);
            yield return new WaitWhile(() => end == false);
        }
        else
        {
            RankingDataManager.Instance.Clear();
        }
    }


    // AC14:セキュリティキーチェック
    void SecurityCheck()
    {
        AcErrorCode ret_err = SecurityKeyCheck.CheckStatus();
        if (ret_err.isValid)
        {
            // An error is raised only when the check returns a valid code.
            AcError.Set(AcErrorProgramCode.GameRuntime2, ret_err);
        }
    }
    // クレジットに応じたランプ制御
    void CheckCredit()
    {
        bool isPlayStartTiming;
        // No remaining coins marks the timing at which play can start.
        isPlayStartTiming = (UJKPlaySession.CalcRemainCoin(UJKConsumeType.Coin) == 0) ? true : false;
        // プレー開始可能か(クレジット数)
        if (isPlayStartTiming)
        {
            // クレジットランプを点滅開始
            if (m_SkillButtonBlink == false)
            {
                m_SkillButtonBlink = true;
                m_SkillButtonBlinkTimer = 0.0f;
            }
        }

        // 点滅中？
        if (m_SkillButtonBlink)
        {
            m_SkillButtonBlinkTimer += Time.deltaTime;
            if (m_SkillButtonBlinkTimer >= 2.0f)
                m_SkillButtonBlinkTimer -= 2.0f;
            UJKIO.SetBoolean(BooleanOutputType.CoinBlocker, true);
        }
    }

    IEnumerator CoExcecScene(string name, object data=null)
    {
        Debug.Log(string.Format("demo {0} start", name));
        // Resetting to Running before the load keeps CoMain from reading the previous scene's
        // status.
        statusScene = DemoSceneBase.Status.Running;

        var aop = SceneLoader.LoadSceneAsync(name, LoadSceneMode.Additive);
        yield return aop;

        DemoSceneBase demo = null;
        // Roots are checked in order, and the first DemoSceneBase found on a root or its children
        // is used.
        foreach (var e in aop.resource.Scene.GetRootGameObjects())
        {
            demo = e.GetComponent<DemoSceneBase>();
            if (demo != null) break;

            demo = e.GetComponentInChildren<DemoSceneBase>();
            if (demo != null) break;
        }

        // The result is captured before Init, and its status entry is read after the scene has
        // unloaded.
        var res = demo?.result;
        if (demo == null)
        {
            Debug.LogWarning("DemoSceneBase not found");
        }
        else
        {
            demo.Init(data);
        }

        // Each frame while the scene is loaded, a pending card or credit event is forwarded as
        // requestQuit, with the card taking priority. The wait ends once the name no longer
        // resolves to a valid scene.
        yield return new WaitWhile(() =>
        {
            if (demo != null)
            {
                if ((cardUid != null))
                {
                    demo.requestQuit = DemoSceneBase.QuitRequestReason.ICCardTouch;
                }
                else if (m_bCreditEvent)
                {
                    demo.requestQuit = DemoSceneBase.QuitRequestReason.AddCredit;
                }
            }

            return SceneManager.GetSceneByName(name).IsValid();
        });

        // With no result object, the status falls back to Finish.
        statusScene = DemoSceneBase.Status.Finish;
        if (res != null)
        {
            statusScene = (DemoSceneBase.Status)res.data["status"];
        }

        Debug.Log(string.Format("demo {0} end. statusScene={1}", name, statusScene));
    }

    // 店舗情報描画
    void UpdateInformation()
    {
        string message = null;

        // 閉店準備中
        switch (m_PcbStatus.shopClosePhase)
        {
            case TestModeSkeleton.GameSettings.ShopClosePhase.ClosingSoon:
                message = "まもなく閉店準備のためプレーできなくなります。";
                break;
            case TestModeSkeleton.GameSettings.ShopClosePhase.ClosingTime:
                message = "まもなく閉店となりますので運営終了いたしました。";
                break;
            case TestModeSkeleton.GameSettings.ShopClosePhase.ClosingEnd:
                message = "本日は閉店いたしました。御来店ありがとうございました。\n再起動してください。";
                break;
        }

        // ネットワーク状態
        switch (m_PcbStatus.eaStatus)
        {
            case AvsTypes.EA3_STATUS.EA3_STATUS_BOOTING:
            case AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTING:
                message = "ネットワーク接続状況確認中\n只今、プレーはできません。";
                break;
            case AvsTypes.EA3_STATUS.EA3_STATUS_EAM_MAINTENANCE:
                message = "サーバーメンテナンス中\n只今、プレーはできません。";
                break;
        }
        // 片肺エラーチェック
        if (m_PcbStatus.ppStatus != AvsTypes.EA3_PP_STATUS.EA3_PP_STATUS_RUN)
        {
            message = "ネットワーク接続状況確認中\n只今、プレーはできません。";
        }

        if (message != null)
        {
            m_Information.SetMessage(message);
        }
        else
        {
            m_Information.Hide();
        }
    }

    // ネットワーク断監視
    IEnumerator MonitoringNetworkDown()
    {
        // Runs only in Ea3 boot mode. It looks up three keepalive entries once, then each second
        // reads the status and pings all three while it is CONNECTING. It stops at the first other
        // status, after at least one wait.
        if (!KamunityInstance.isEa3Boot)
            yield break;

        var desc_center = KeepaliveFindByName("center");
        var desc_router = KeepaliveFindByName("router");
        var desc_server = KeepaliveFindByName("server");

        var wait = new WaitForSeconds(1);
        AvsTypes.EA3_STATUS status;
        do
        {
            status = Ea3GetStatus(out var _, out var _);
            if (status == AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTING)
            {
                KeepalivePing(desc_center);
                KeepalivePing(desc_router);
                KeepalivePing(desc_server);
            }
            yield return wait;
        }
        while (status == AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTING);
    }
    #endregion

    #region クレジット機関連

    public void OnPointerDown()
    {
        // Called on pointer input. CheckCreditDecide reads the flag as a decide press.
        m_Touch = true;
    }

    #endregion
}
