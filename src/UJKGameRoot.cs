using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrateVan;
using Networkings;
using Amusement.TournamentLeague;
using ChaseGame;
using ChaseGame.Customize;
using ChaseGame.SceneParameter;
using ChaseGame.UserData;
using ChaseGame.Audio;
using TestModeSkeleton;
using UJKNET;
using static UJKIO;
using System.IO;
using System.Runtime.InteropServices;
using UJK.Net;
using Micosoft.Win10.NetState;
using KAMUNITY;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UJKGameRoot : SceneStackBase
{
    PcbStatusMonitor m_StatusMonitor;
    Dictionary<string, object> m_SceneArguments;
    UJKCreditSave m_CreditSave;

    [DllImport("Kernel32", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = true)]
    public static extern int GetDiskFreeSpaceExA([In] string lpDirectoryName, out ulong lpFreeBytesAvailableToCaller, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

    bool enableAging = false;

    // entry scene以外でボタンが押されたときの処理
    IEnumerator CoWaitForAKey(KeyCode kc)
    {
        var res = Resources.UnloadUnusedAssets();
        yield return res;
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();

        do
        {
            yield return null;
        } while (!Input.GetKeyDown(kc));
    }

    void Start()
    {
        if (KamunityInstance.isActive)
        {
            Debug.Log(string.Format("Ea3EacoinQueryNotchCount:{0} ", AvsEa3Coin.Ea3EacoinQueryNotchCount()));
        }
        
        Input.multiTouchEnabled = false;
        m_CreditSave = FindObjectOfType<UJKCreditSave>();
        m_CreditSave?.Clear();

        UJKAudio.SetVolumeViaTestModeValue(true);
        m_StatusMonitor = gameObject.AddComponent<PcbStatusMonitor>();

        WipeManager.Instance.WipeIn(WipeType.Fader, WipeManager.ScreenFlag.Sub, true);
        WipeManager.Instance.WipeIn(WipeType.Iris, WipeManager.ScreenFlag.Main, true);

        bool dx_ok = false;
        if (KamunityInstance.isEa3Boot)
        {
            var sb = new StringBuilder(32);
            if (0 < AvsEa3.Ea3QueryFacilityPathString(AvsEa3.FACILITY_PATH_STRING.INSTALL_PLACE, sb, sb.Capacity))
            {
                string placeStr = sb.ToString();
                if (placeStr.StartsWith("DX"))
                {
                    dx_ok = true;
                }
            }
        }
        else
        {
            dx_ok = true;
        }

        if (dx_ok)
        {
            // キー入力エージングチェック
            StartCoroutine(CoAgingCheck());
        }


        if (NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            StartCoroutine(coGameServerMain());
        }
        else
        {
            StartCoroutine(coGameClientMain());
        }
    }

    IEnumerator CoAgingCheck()
    {
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.A) && Input.GetKey(KeyCode.LeftControl))
            {
                ToggleAging(false);
            }
            else if (Input.GetKeyDown(KeyCode.A) && Input.GetKey(KeyCode.RightControl))
            {
                ToggleAging(true);
            }

            yield return null;
        }
    }

    public void ToggleAging(bool shortMode)
    {
        enableAging = !enableAging;
        if(enableAging)
        {
            gameObject.AddComponent<UJKAgingPlayManager>();
            UJKAgingPlayManager.isShortMode = shortMode;          
        }
        else
        {
            Destroy(GetComponent<UJKAgingPlayManager>());
        }
    }

    IEnumerator coGameServerMain()
    {
        MasterDataManager.LoadMasterData();
        SystemDataManager.Instance.GetSystemData(null);
        yield return CoAddSubScene("HeadPhonesSetting", null);
        while (true)
        {
            Debug.Log($"{GetType().ToString()} MlapiGameMain is start.");
            yield return CoMlapiGameMain(MatchingConfig.MatchingMode.Local);
            StageLoader.DestroyInstance();
            Debug.Log($"{GetType().ToString()} MlapiGameMain is end.");

            // よくわからんがGCが漏れてるので、もう一回 Collect でもう一周バグ防止してみる。
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Debug.Log($"{GetType().ToString()} MlapiGameMain GC is end.");
            yield return new WaitForSeconds(1.0f);
        }
    }

    public static void AddAudioListener()
    {
        var scene = UnityEngine.SceneManagement.SceneManager.CreateScene("AudioListener");
        var go = new GameObject("AudioListener");
        go.AddComponent<AudioListener>();
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(go, scene);
    }

    public static void AddPracticeSettings ()
    {
        DeletePracticeSettings();
        new GameObject("PracticeSettings").AddComponent<ChaseGame.PracticeSettings>();
    }

    public static void DeletePracticeSettings()
    {
        var go = GameObject.Find("PracticeSettings");

        if (go != null)
        {
            Destroy(go);
        }
    }

    public static bool IsNeedGachaScene()
    {
        // XRPC非通信時はガチャシーン表示はしない
        return (CommandLineArgument.IsExists("-force-gacha", true) 
            || ((TestModeSkeleton.CabinetManager.Game.unSaveData.PrivateMatch != TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.On)
            && (CreditManager.IsFreePlay() == false)
            && (UJKPlaySession.Instance.isCardEntry == true)
            && (UJKNET.XrpcSystemDataManager.Instance.IsExistGachaScheduleData == true)));
    }

    IEnumerator coGameClientMain()
    {
        StartCoroutine(SendTestModeValue());
        AcFrameGame.EnableEnterTestMode = true;

        // ヘッドホンの有無の設定
        yield return CoAddSubScene("HeadPhonesSetting", null);

        // ドットアタック用タップエフェクトを追加
        yield return CoAddSubScene("TapEffect", null);

        // 2D表示されているか
        var sub_display = false;
        if (Display.displays.Length >= 2)
        {
            sub_display = Display.displays[1].active;
        }
        AddAudioListener();

        yield return CoSendMemoryStatus("main start");

        CheckServerTime();

        while (true)
        {
            m_CreditSave?.SetGameState("デモループ");
            m_StatusMonitor.SetMode(PcbStatusMonitor.Mode.Demo);
            yield return CoDemoLoop();

            //===============

            m_StatusMonitor.SetMode(PcbStatusMonitor.Mode.Game);

            var ioCnt = gameObject.AddComponent<UJKIOCount>();

            m_CreditSave?.SetGameState("エントリー");
            // エントリー画面
            var entryResult = Entry();
            yield return entryResult;
            Debug.Log($"entry result {entryResult.result}");

            SettingSync settingSync = null;

            if (entryResult.result)
            {
                settingSync = gameObject.AddComponent<SettingSync>();
                yield return CoSendMemoryStatus("entry end");

                LoginDayCountUpdate();

                SettingSpringBone();
                SettingAssetLoader();

                // 注意喚起
                var cautionResult = Caution();
                yield return cautionResult;
                Debug.Log($"caution result {cautionResult.result}");
                int playCount = 0;

                bool nextSelect = false;
                bool isTutorial = false;
                int history = 0;
                int selectCount = 0;
                do
                {
                    var playerMode = new List<ModeSelectOption>();
                    int selectHistory = 0;
                    if (isTutorial)
                    {
                        playerMode.Add(ModeSelectOption.Tutorial);
                    }
                    AddPracticeSettings();
                    do
                    {
                        // モードセレクト画面
                        m_CreditSave?.SetGameState("モードセレクト");
                        var defaultSelect = history < selectCount;
                        var modeSelectResult = SelectMode(playerMode, selectCount, defaultSelect);
                        yield return modeSelectResult;
                        Debug.Log($"select mode result {modeSelectResult.result}");
                        history = selectCount;
                        // 各機能へ遷移

                        switch (modeSelectResult.result)
                        {
                            case ModeSelectOption.Shop:
                                m_CreditSave?.SetGameState("ショップ");
                                var shopResult = Shop();
                                yield return shopResult;
                                break;
                            case ModeSelectOption.Tutorial:
                                m_CreditSave?.SetGameState("チュートリアル");
                                isTutorial = true;
                                var tutorialResult = Tutorial();
                                yield return tutorialResult;                               
                                break;
                        }
                        playerMode.Add(modeSelectResult.result);
                        selectHistory |= (int)modeSelectResult.result;
                    } while ((playerMode.LastOrDefault() != ModeSelectOption.Local && playerMode.LastOrDefault() != ModeSelectOption.Zenkoku && playerMode.LastOrDefault() != ModeSelectOption.Sakasama && playerMode.LastOrDefault() != ModeSelectOption.Practice)); //ミッションセレクトの選択により、ループを決定

                    var modeSelect = GameConstants.Mode.Zenkoku;
                    switch (playerMode.LastOrDefault())
                    {
                        case ModeSelectOption.Local:
                            modeSelect = GameConstants.Mode.Local;
                            break;
                        case ModeSelectOption.Zenkoku:
                            modeSelect = GameConstants.Mode.Zenkoku;
                            break;
                        case ModeSelectOption.Sakasama:
                            modeSelect = GameConstants.Mode.Sakasama;
                            break;
                        case ModeSelectOption.Practice:
                            modeSelect = GameConstants.Mode.Practice;
                            break;
                        default:
                            modeSelect = GameConstants.Mode.Zenkoku;
                            break;
                    }
                    XrpcDataManager.Instance.UserCustomize.SetSelectMode(modeSelect);

                    var matchingMode = MatchingConfig.MatchingMode.Zenkoku;
                    switch (playerMode.LastOrDefault())
                    {
                        case ModeSelectOption.Local:
                            matchingMode = MatchingConfig.MatchingMode.Local;
                            break;
                        case ModeSelectOption.Zenkoku:
                            matchingMode = MatchingConfig.MatchingMode.Zenkoku;
                            break;
                        case ModeSelectOption.Sakasama:
                            matchingMode = MatchingConfig.MatchingMode.Sakasama;
                            break;
                        case ModeSelectOption.Practice:
                            matchingMode = MatchingConfig.MatchingMode.Practice;
                            break;
                        default:
                             matchingMode = MatchingConfig.MatchingMode.Zenkoku;
                            break;
                    }

                    m_SceneArguments = new Dictionary<string, object>();
                    m_SceneArguments.Add("mode_select", selectHistory);
                    m_SceneArguments.Add("entry_play_count", ++playCount);

                    yield return CoMlapiGameMain(matchingMode);

                    DeletePracticeSettings();
                    StageLoader.DestroyInstance();
                    if (KamunityInstance.isEa3Boot)
                    {
                        yield return CoUserDataSave();
                    }

                    selectCount++;

                    if (UJKGameRoot.IsNeedGachaScene())
                    {
                        m_CreditSave?.SetGameState("ドレスアップガチャ選択");
                        yield return CoGacha();

                        if (KamunityInstance.isEa3Boot && m_SceneArguments.ContainsKey("gacha"))
                        {
                            var gachaResult = m_SceneArguments["gacha"] as Dictionary<object, object>;
                            if (gachaResult.ContainsKey("consumeType"))
                            {
                                switch ((UJKConsumeType)gachaResult["consumeType"])
                                {
                                    case UJKConsumeType.Point:
                                        yield return CoUserDataSave();
                                        AcPosev.Report(AcPosevType.gacha_point);
                                        break;
                                    case UJKConsumeType.Credit:
                                        yield return CoUserDataSave();
                                        AcPosev.Report(AcPosevType.gacha_credit);
                                        break;
                                }
                            }
                        }
                    }

                    UJKPlaySession.Instance.GamePlayEndEvent();
                    yield return SendPlayLog();

                    yield return CoSendIncomeLog();
                    yield return XrpcDataManager.Instance.CoCheckOut();

                    nextSelect = false;
                    if (!GameOverReserve.isReserved && UJKPlaySession.Instance.isCardEntry)
                    {
                        m_CreditSave?.SetGameState("コンティニュー確認");
                        var continueResult = CoContinue();
                        yield return continueResult;
                        if (continueResult.result)
                        {
                            nextSelect = true;

                            //エラーログ送信カウントのリセット
                            var errorLogSender = FindObjectOfType<ErrorLogSender>();
                            if (errorLogSender != null)
                            {
                                errorLogSender.ClearSendCount();
                            }
                        }
                    }
                } while (nextSelect);
                yield return CoGameOver();

                yield return CoSendIOCount(ioCnt);
                ioCnt.EndAndSave();
                Destroy(ioCnt);
                if (settingSync != null)
                {
                    Destroy(settingSync);
                }
            }

            yield return CoReleaseGameResource();

            yield return CoSendMemoryStatus("game end");

            m_SceneArguments = null;

            if (ioCnt != null)
            {
                Destroy(ioCnt);
            }
            if (settingSync != null)
            {
                Destroy(settingSync);
            }
        }
    }
    IEnumerator CoReleaseGameResource()
    {
        yield return XrpcDataManager.Instance.CoCheckOut();
        yield return XrpcDataManager.DestroyAsync();
        yield return ChaseGame.System.CharaSpriteDataManager.DestroyAsync();
        ShogoDataManager.DeleteInstance();
        UJKPlaySession.Instance.GameEndEvent();
        UJKPlaySession.Unload();
        CharacterLoader.DestroyInstance();
        UJKAudio.StopAll(-1);
        UJKAudio.UnloadAll(null);

        ReleaseSceneAssemblyResource();

        //エラーログ送信カウントのリセット
        var errorLogSender = FindObjectOfType<ErrorLogSender>();
        if (errorLogSender != null)
        {
            errorLogSender.ClearSendCount();
        }
    }

    void OnDestroy()
    {
        DeletePracticeSettings();
        ReleaseSceneAssemblyResource();

        base.OnDestroy();
    }

    void ReleaseSceneAssemblyResource ()
    {
        CustomizeSceneData.ResetData();
    }

    private IEnumerator CoUserDataSave()
    {
        if (UJKPlaySession.Instance.isCardEntry)
        {
            // ドレスアップガチャ抽選前にユーザーデータ確定
            yield return XrpcDataManager.Instance.CoSaveAll(false);
        }
    }

    public static void LoginDayCountUpdate()
    {
        var xrpcDataManager = XrpcDataManager.Instance;
        var nowTime = SystemDataManager.Instance.TargetTimeUtc;
        var lastDate = xrpcDataManager.UserPlay.GetLastLoginDate();
        Debug.Log("Login check now:" + nowTime.ToString() + " last:" + lastDate.ToString());

        if (nowTime.Year != lastDate.Year || nowTime.Month != lastDate.Month || nowTime.Day != lastDate.Day)
        {
            bool isContinue = false;
            var baseTime = lastDate.AddDays(2);
            var checkDay = new DateTimeOffset(baseTime.Year, baseTime.Month, baseTime.Day, 0, 0, 0, new TimeSpan(0));
            Debug.Log("Login checkDay:" + checkDay.ToString());
            if (nowTime < checkDay)
            {
                isContinue = true;
            }
            xrpcDataManager.UserPlay.IncrementLoginCount(isContinue);
            Debug.Log($"Login increment isContinue:{isContinue}");
        }

        xrpcDataManager.UserPlay.SetLastLoginDate(nowTime);
    }

    IEnumerator CoDemoLoop()
    {
        var cbrs = new CallbackReceiver();

        // シーン切り替えのたびにメモリを出力すると、
        // 書き込みが多過ぎるかもしれないので、デモシーン時のみ適当な時間ごとに書き込む。
        // でもわからないので、30分おきにしといて。
        var sendMemoryStatusCoroutine = StartCoroutine(CoSendMemoryStatusInDemoLoop());

        // 各シーン終了待ち、終了時のresult値は?
        yield return co_scene_stack("DemoRoot", null, _ud =>
        {
        }, cbrs.Callback);

        yield return cbrs;

        StopCoroutine(sendMemoryStatusCoroutine);
    }

    /// <summary>
    /// シーン切り替えのたびにメモリを出力すると、
    /// 書き込みが多過ぎるかもしれないので、デモシーン時のみ適当な時間ごとに書き込む。
    /// でもわからないので、とりあえず30分おきにしといて。
    /// </summary>
    /// <returns></returns>
    IEnumerator CoSendMemoryStatusInDemoLoop()
    {
        var waits = new WaitForSeconds(1800);
        while (true)
        {
            yield return waits;
            yield return CoSendMemoryStatus("demo loop");
        }
    }

    CallbackReceiver<bool> Entry()
    {
        var res = new CallbackReceiver<bool>();

        AcPosev.Report(AcPosevType.game_entry);

        GameOverReserve.Clear();
        bool isNext = false;
        StartCoroutine(co_scene_stack("EntryRoot", null, _ud =>
        {
            isNext = (bool)(_ud.sceneReturn);
        }, () =>
        {
            res.Callback(isNext);
        }));
        return res;
    }

    CallbackReceiver<bool> Caution()
    {
        var res = new CallbackReceiver<bool>();

        bool isNext = false;
        StartCoroutine(co_scene_stack("EntryCaution", null, _ud =>
        {
            isNext = (bool)_ud.sceneReturn;
        }, () =>
        {
            res.Callback(isNext);
        }));
        return res;
    }

    CallbackReceiver<ModeSelectOption> SelectMode(IEnumerable<ModeSelectOption> history,int playCount, bool isContinueModeSelect)
    {
        CallbackReceiver<ModeSelectOption> result = new CallbackReceiver<ModeSelectOption>();
        ModeSelectParameter modeSelectParameter = new ModeSelectParameter(history, playCount,isContinueModeSelect);
        ModeSelectOption content = default;
        StartCoroutine(co_scene_stack("ModeSelect", modeSelectParameter, context =>
        {
            content = (ModeSelectOption)context.sceneReturn;
        }, () =>
        {
            result.Callback(content);
        }));
        return result;
    }

    
    CallbackReceiver<bool> Shop ()
    {
        CallbackReceiver<bool> result = new CallbackReceiver<bool>();
        bool content = false;
        StartCoroutine(co_scene_stack("Shop", null, context =>
        {
            content = false;
        }, () =>
        {
            result.Callback(content);
        }));
        return result;
    }
    CallbackReceiver<bool> Tutorial()
    {
        var res = new CallbackReceiver<bool>();

        bool isNext = false;
        StartCoroutine(co_scene_stack("TutorialRoot", null, _ud =>
        {
            isNext = true;
        }, () =>
        {
            res.Callback(isNext);
        }));
        return res;
    }

    CallbackReceiver<int> SakasamaTowerSelect()
    {
        var res = new CallbackReceiver<int>();

        int floorID = 1; 
        StartCoroutine(co_scene_stack("SakasamaSelect", null, _ud =>
        {
            floorID = (int)_ud.sceneReturn ;
        }, () =>
        {
            res.Callback(floorID);
        }));
        return res;
    }

    /// <summary>
    /// MLAPIネットワーク経由で通信するゲームメモインモジュール。ゲームサーバー、ゲームクライアント共通
    /// </summary>
    /// <returns></returns>
    IEnumerator CoMlapiGameMain(MatchingConfig.MatchingMode matchmode, PracticeSettings practiceSettings = null)
    {
        MatchingConfig matchingConfig = null;
        Debug.Log("CoMlapiGameMain");

        if (!NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            int SakasamaFloorSelectID = 1;
            if (matchmode == MatchingConfig.MatchingMode.Sakasama)
            {
                // サカサマのフロア選択
                m_CreditSave?.SetGameState("サカサマタワーセレクト");
                var selectOperation = SakasamaTowerSelect();
                yield return selectOperation;
                SakasamaFloorSelectID = selectOperation.result;
                m_SceneArguments.Add("sakasama_floor_id", SakasamaFloorSelectID);
            }

            //--カスタマイズ画面（ボイス選択１画面、ダミー、キャラクターセレクトの３シーン） 
            m_CreditSave?.SetGameState("カスタマイズ");
            var customizeResult = CustomizeSelect();
            yield return customizeResult;
            var isPrivateMatch = TestModeSkeleton.CabinetManager.Game.unSaveData.PrivateMatch == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.On;
            var isMatchRankPro = XrpcDataManager.Instance.UserPlay.MatchingRank == ChaseGame.GameConstants.MatchingRank.RANK_0014;//ランクプロフェッショナルならGlobalマッチング不可

            matchingConfig = gameObject.AddComponent<MatchingConfig>();
            matchingConfig.Mode = matchmode;
            var localMatchGroup = GameConstants.MatchingGroup.TeamA;
            switch (matchmode)
            {
                case MatchingConfig.MatchingMode.Local:
                    //地上組か地下組かを選択
                    var localMatchSelect = TeamSelect();
                    yield return localMatchSelect;
                    localMatchGroup = localMatchSelect.result;
                    break;

                case MatchingConfig.MatchingMode.Zenkoku:
                    // Global か Localかを選択し変更
                    if (!isMatchRankPro && !isPrivateMatch)
                    {
                        var globalMatchSelect = GlobalMatchSelect();
                        yield return globalMatchSelect;
                        if (globalMatchSelect.result == global::GlobalMatchSelect.Result.Burst)
                        {
                            matchingConfig.Mode = MatchingConfig.MatchingMode.FixedLocal;
                        }
                    }
                    break;

                case MatchingConfig.MatchingMode.Sakasama:
                    var sakasamaMatchSelect = SakasamaMatchSelect(SakasamaFloorSelectID);
                    yield return sakasamaMatchSelect;
                    // Co-op may have lowered the floor; the scene saved the one to play.
                    m_SceneArguments["sakasama_floor_id"] = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
                    break;

                case MatchingConfig.MatchingMode.Practice:
                    break;
                default:
                    throw new Exception();
            }

            var cameraSpeedSetting = FindObjectOfType<CameraSpeedSetting>();
            cameraSpeedSetting.EnableMatchingSetting = false;

            string groupName = "none";
            ///どこに所属するか（プレイログで使用）

            if (isPrivateMatch)//自コード
            {
                if (TestModeSkeleton.CabinetManager.Game.unSaveData.Team == TestModeSkeleton.CabinetDef.GameOptionsDef.Team.A)//自TEAM
                {
                    groupName = "LimitedTeamA";
                }
                else
                {
                    groupName = "LimitedTeamB";
                }
            }
            else if (matchingConfig.Mode == MatchingConfig.MatchingMode.FixedLocal)
            {
                if (KamunityInstance.isActive == true)
                {
                    groupName = UjkXrpcModule.GetLocationId() + "_" + matchingConfig.MatchNonce;
                }

                if ((XrpcDataManager.Instance.UserCustomize.GetSameTeamMatching() == false) || ((int)XrpcDataManager.Instance.UserPlay.MatchingRank > 9))
                {
                    groupName += "_nogathered";
                }
            }
            else if (matchingConfig.Mode == MatchingConfig.MatchingMode.Local)//ローカル
            {
                if (localMatchGroup == GameConstants.MatchingGroup.TeamA)
                {
                    // ローカルマッチ（グループA）
                    groupName = "LocalTeamA";
                }
                else
                {
                    // ローカルマッチ（グループB）
                    groupName = "LocalTeamB";
                }
            }
            else if (matchingConfig.Mode == MatchingConfig.MatchingMode.Sakasama)
            {
                //サカサマタワー
                if (KamunityInstance.isActive == true)
                {
                    groupName = "SAKASAMA_"+UjkXrpcModule.GetLocationId() + "_" + matchingConfig.MatchNonce;
                }
            }
            else if (matchingConfig.Mode == MatchingConfig.MatchingMode.Practice)
            {
                groupName = "none_practice";
            }
            else//全国
            {

                switch (MatchingConfig.GetMatchingType())
                {
                    case MatchingConfig.MatchingType.Free:
                    default:
                        groupName = "none_beginner";
                        break;
                    case MatchingConfig.MatchingType.LowerPower:
                        groupName = "none_low";
                        break;
                    case MatchingConfig.MatchingType.HigherPower:
                        groupName = "none_high";
                        break;
                }

                if ((XrpcDataManager.Instance.UserCustomize.GetSameTeamMatching() == false) || ((int)XrpcDataManager.Instance.UserPlay.MatchingRank > 9))
                {
                    groupName += "_nogathered";
                }
            }
            matchingConfig.MatchingGroup = groupName;
        }

        m_CreditSave?.SetGameState("マッチング/バトル");

        //--- NetworkingsMLAPIサブシーン追加 ------------------------------------
        yield return CoAddSubScene("NetworkingMLAPI",null);

        var eventHub = FindObjectOfType<NetworkingEventHub>();
        var gmPresenter = eventHub.GameMasterPresenterEventHub;

        //---【ゲームスタート】--（対戦中）---------------------------------
        bool isGameMasterEnd = false;
        bool isSyncResult = false;
        System.Action onGameMasterEnd = () => { isGameMasterEnd = true; };

        IResultInfo resultInfo = null;
        System.Action<IResultInfo> onSyncResult = ri =>
        {
            isSyncResult = true;
            resultInfo = ri;
        };

        gmPresenter.OnGameMasterEnd += onGameMasterEnd;
        gmPresenter.OnSyncResult += onSyncResult;

        // 勝敗決定後、Presenterから、ResultInfoが飛んでくるのを待つ。
        yield return new WaitUntil(() => { return isSyncResult; });
        gmPresenter.OnSyncResult -= onSyncResult;

        // マッチングID等をゲームマスターから取得
        eventHub.GameMasterController.UseCase.FixNetworkingStatistics();
        resultInfo.Trafic = gmPresenter.Trafic;
        resultInfo.Latency = gmPresenter.Latency;

        var frameTimer = FindObjectOfType<FrameTimer>();
        resultInfo.FrameTime = frameTimer.logValue;

        yield return new WaitUntil(() => { return isGameMasterEnd; });

        gmPresenter.OnGameMasterEnd -= onGameMasterEnd;
        //-----------------------------------------------------------------
        //サーバー／クライアント間の通信が正常終了
        //通常は、MLAPI終了まで処理は上がってこないが
        //ここで、切断完了を待つ
        Debug.Log($"{GetType().ToString()} cc:{eventHub.NetworkingModulesDataAccess.ConnectCount}");
        if (eventHub.NetworkingModulesDataAccess.IsHost)
        {
            //ホストの場合、全クライアントとの通信完了を待つ。
            yield return new WaitWhile(() => { return 1 < eventHub.NetworkingModulesDataAccess.ConnectCount; });
        }
        else if (eventHub.NetworkingModulesDataAccess.IsServer)
        {
            //リモートサーバーの場合、全クライアントとの通信完了を待つ。
            yield return new WaitWhile(() => { return 0 < eventHub.NetworkingModulesDataAccess.ConnectCount; });
        }

        if (m_SceneArguments != null)
        {
            m_SceneArguments.Add("battle_result", resultInfo);
        }

        //--- NetworkingsMLAPIサブシーン除去-------------------------------------
        yield return CoRemoveSubScene("NetworkingMLAPI");
        //----------------------------------------------------------------------

        FindObjectOfType<CameraSpeedSetting>().EnableMatchingSetting = true;

        if (!NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            m_CreditSave?.SetGameState("バトルリザルト");
            // バトル後リザルト
            yield return CoBattleResult();
        }

        if (matchingConfig != null)
        {
            Destroy(matchingConfig);
        }
    }

    class GameSceneAsyncOperator<T> : IEnumerator
    {
        public CallbackReceiver<T> sceneEnd = new CallbackReceiver<T>();
        public CallbackReceiver sceneUnload = new CallbackReceiver();

        public T result
        {
            get
            {
                return sceneEnd.result;
            }
        }

        object IEnumerator.Current { get { return null; } }

        bool IEnumerator.MoveNext()
        {
            return !sceneUnload.isFinish;
        }

        void IEnumerator.Reset()
        {
        }
    }

    GameSceneAsyncOperator<CustomizeResult> CustomizeSelect()
    {
        GameSceneAsyncOperator<CustomizeResult> ret = new GameSceneAsyncOperator<CustomizeResult>();
        StartCoroutine(co_scene_stack("CustomizeSelectRoot", null,
            _ud =>
            {
                ret.sceneEnd.Callback((CustomizeResult)_ud.sceneReturn);
            },
            ret.sceneUnload.Callback));
        return ret;
    }

    GameSceneAsyncOperator<GameConstants.MatchingGroup> TeamSelect()
    {
        GameSceneAsyncOperator<GameConstants.MatchingGroup> ret = new GameSceneAsyncOperator<GameConstants.MatchingGroup>();
        StartCoroutine(co_scene_stack("LocalMatchSelect", null,
            _ud =>
            {
                ret.sceneEnd.Callback((GameConstants.MatchingGroup)_ud.sceneReturn);
            },
            ret.sceneUnload.Callback));
        return ret;
    }

    GameSceneAsyncOperator<GlobalMatchSelect.Result> GlobalMatchSelect()
    {
        GameSceneAsyncOperator<GlobalMatchSelect.Result> ret = new GameSceneAsyncOperator<GlobalMatchSelect.Result>();
        StartCoroutine(co_scene_stack("GlobalMatchSelect", null,
            _ud =>
            {
                ret.sceneEnd.Callback((GlobalMatchSelect.Result)_ud.sceneReturn);
            },
            ret.sceneUnload.Callback));
        return ret;
    }

    GameSceneAsyncOperator<SakasamaMatchSelect.Result> SakasamaMatchSelect(int floorID)
    {
        GameSceneAsyncOperator<SakasamaMatchSelect.Result> ret = new GameSceneAsyncOperator<SakasamaMatchSelect.Result>();
        StartCoroutine(co_scene_stack("SakasamaMatchSelect", floorID,
            _ud =>
            {
                ret.sceneEnd.Callback((SakasamaMatchSelect.Result)_ud.sceneReturn);
            },
            ret.sceneUnload.Callback));

        return ret;
    }

    IEnumerator CoBattleResult()
    {
        var cbrs = new CallbackReceiver();

        // 各シーン終了待ち、終了時のresult値は?
        yield return co_scene_stack("Result", m_SceneArguments["battle_result"], _ud =>
        {
            m_SceneArguments.Add("result",_ud.sceneReturn);
        }, cbrs.Callback);

        yield return cbrs;
    }

    IEnumerator CoGacha()
    {
        var cbrs = new CallbackReceiver();
        if (IsNeedGachaScene())
        {
            yield return co_scene_stack("Gacha", null, _ud =>
            {
                if (_ud.sceneReturn != null)
                {
                    m_SceneArguments.Add("gacha", _ud.sceneReturn);
                }
            }, cbrs.Callback);
        }
        else
        {
            cbrs.Callback();
        }

        yield return cbrs;
    }

    GameSceneAsyncOperator<bool> CoContinue()
    {
        GameSceneAsyncOperator<bool> ret = new GameSceneAsyncOperator<bool>();
        StartCoroutine(co_scene_stack("Continue", null,
            _ud =>
            {
                ret.sceneEnd.Callback((bool)_ud.sceneReturn);
            },
            ret.sceneUnload.Callback));
        return ret;
    }

    IEnumerator CoGameOver()
    {
        var cbrs = new CallbackReceiver();

        // 各シーン終了待ち、終了時のresult値は?
        yield return co_scene_stack("GameOver", null, _ud =>
        {
        }, cbrs.Callback);

        yield return cbrs;
    }

    IEnumerator SendTestModeValue()
    {
        if (!KamunityInstance.isActive)
        {
            yield break;
        }

        TestModeData data = new TestModeData();

        sendCount++;

        data.sendCount = sendCount;

        data.sound.volume = CabinetManager.Sound.Data.SoundVolume;
        data.sound.volumeInAttractMode = CabinetManager.Sound.Data.SoundVolumeInAttractMode;

        data.game.shopClose = (int)CabinetManager.Game.Data.ShopClose;
        data.game.shopCloseTime = CabinetManager.Game.Data.ShopCloseTime;
        data.game.privateMatch = (int)CabinetManager.Game.unSaveData.PrivateMatch;
        data.game.matchCode = CabinetManager.Game.unSaveData.MatchCode;
        data.game.Team = (int)CabinetManager.Game.unSaveData.Team;

        data.coin.freePlay = (int)CabinetManager.Coin.Data.FreePlay;
        data.coin.coinSlot = (int)CabinetManager.Coin.Data.CoinSlot;
        data.coin.start = (int)CabinetManager.Coin.Data.Start;
        data.coin.continuation = (int)CabinetManager.Coin.Data.Continuation;
        data.coin.dressGacha = (int)CabinetManager.Coin.Data.DressGacha;
        data.coin.dressGacha5 = (int)CabinetManager.Coin.Data.DressGacha5;

        data.lang.gameModeLanguage = (int)CabinetManager.Lang.Data.GameModeLanguage;
        data.lang.testModeLanguage = (int)CabinetManager.Lang.Data.TestModeLanguage;

        data.book.bookKeeping = (int)CabinetManager.Book.Data.BookKeeping;

        data.clock.offsetTime = CabinetManager.Clock.Data.OffsetTime;
        data.clockValue.timeLocal = Avs.TimeGet(KAMUNITY.AvsTypes.AVS_CLOCK.LOCAL);
        data.clockValue.timeNtp = Avs.TimeGet(KAMUNITY.AvsTypes.AVS_CLOCK.NTP);
        data.clockValue.timeServer = Avs.TimeGet(KAMUNITY.AvsTypes.AVS_CLOCK.NETWORK);
        data.clockValue.localOffset = Avs.TimeGetLocalOffset();
        data.clockValue.gmtOffset = Avs.TimeGetGmtOffset();
        {
            TimeSpan offset = new TimeSpan(9, 00, 0);
            DateTimeOffset time = new DateTimeOffset(1970,1,1,0,0,0, offset);
            data.clockValue.timeLocalStr = time.AddSeconds(data.clockValue.timeLocal + offset.TotalSeconds).ToString();
            data.clockValue.timeNtpStr = time.AddSeconds(data.clockValue.timeNtp + offset.TotalSeconds).ToString();
            data.clockValue.timeServerStr = time.AddSeconds(data.clockValue.timeServer + offset.TotalSeconds).ToString();
        }

        for (int i = 0; i < CabinetManager.VirtualCoin.Data.Patterns.Length; i++)
        {
            var pattern = CabinetManager.VirtualCoin.Data.Patterns[i];
            var pat = new TestModeDataVirtualCoinPattern();
            pat.basicRate = pattern.BasicRate;
            pat.balanceOfCredit = (int)pattern.BalanceOfCredit;
            pat.timeService = (int)pattern.TimeService;
            pat.serviceValue = pattern.ServiceValue;
            pat.serviceLimit = pattern.ServiceLimit;
            pat.serviceTimeStart = pattern.ServiceTimeStart;
            pat.serviceTimeEnd = pattern.ServiceTimeEnd;
            data.virtualCoin.pattern.Add(pat);
        }
        for (int i = 0; i < CabinetManager.VirtualCoin.Data.Schedules.Length; i++)
        {
            data.virtualCoin.schedules.Add((int)CabinetManager.VirtualCoin.Data.Schedules[i]);
        }

        // ROMチェック関連
        SetStrageInfo(ref data.stragesValue.c, "C");
        SetStrageInfo(ref data.stragesValue.d, "D");
        SetStrageInfo(ref data.stragesValue.e, "E");
        SetStrageInfo(ref data.stragesValue.f, "F");
        try
        {
            var zzzRomFilePath = "C:\\000ROM.txt";
            if (File.Exists(zzzRomFilePath))
            {
                data.zzzRomText = File.ReadAllText(zzzRomFilePath);
            }
        }
        catch { }

        // ICCC
        data.icccInfo = UJKIO.GetDeviceInfo(DeviceType.ICCC);

        var ngd = new NetGameData();
        yield return ngd.CoSendTestModeValue(data);
    }

    IEnumerator SendPlayLog()
    {
        var resultInfo = m_SceneArguments["battle_result"] as IResultInfo;
        var resultData = m_SceneArguments["result"] as Dictionary<string, object>;

        int myListIndex = resultInfo.ListIndexClientPlayer;
        IResultPlayerInfo playerResult = resultInfo.ResultPlayerInfoList[myListIndex] as IResultPlayerInfo;

        bool WinFlag = playerResult.Team == resultInfo.WinTeam;

        var teamIndex = (int)playerResult.Team;
        var enemyIndex = (int)(playerResult.Team == GameConstants.Team.A ? GameConstants.Team.B : GameConstants.Team.A);
        var enemyRoleId = resultInfo.TeamRoles[enemyIndex];

        var userPlay = XrpcDataManager.Instance.UserPlay;
        var userCustomize = XrpcDataManager.Instance.UserCustomize;
        var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
        var model = charaCustomize.GetModelParameter(userCustomize.SelectCharacterID);


        var playLogData = new LocaPlayLogData();
        playLogData.modeSelect = (int)m_SceneArguments["mode_select"];
        playLogData.sakasamaFloorId = 0;
        if (m_SceneArguments.ContainsKey("sakasama_floor_id"))
        {
            playLogData.sakasamaFloorId = (int)m_SceneArguments["sakasama_floor_id"];
        }
        playLogData.matchingId = resultInfo.MatchingId;
        playLogData.stageId = (string)resultData["StageId"];
        playLogData.teamId = teamIndex; // 0:TaemA, 1:TeamB
        playLogData.humanCount = resultInfo.HumCount;
        playLogData.entryNumber = myListIndex;
        if (teamIndex == (int)GameConstants.Team.A)
        {
            playLogData.firstHito = resultInfo.aFirstRole == GameConstants.Role.Human ? 1 : 0;
        }
        else
        {
            playLogData.firstHito = resultInfo.bFirstRole == GameConstants.Role.Human ? 1 : 0;
        }

        if (resultInfo.IsDraw)
        {
            playLogData.result = 2;
        }
        else if (WinFlag)
        {
            playLogData.result = 0;
        }
        else
        {
            playLogData.result = 1;
        }
        playLogData.roleChangeCount = resultInfo.RoleChangeCount;
        playLogData.timeRemain = resultInfo.TimeRemain;
        playLogData.myTeamScore = resultInfo.MasterKeys[teamIndex] / 10.0f;
        playLogData.rivalTeamScore = resultInfo.MasterKeys[enemyIndex] / 10.0f;
        playLogData.contributePoint = (int)resultData["ContributePoint"];
        playLogData.isMvp = (bool)resultData["mvp"];
        playLogData.mvpEntryNumber = (int)resultData["mvpEntryNumber"];
        playLogData.killCount = playerResult.KillGetterCount;
        playLogData.assistKillCount = playerResult.AssistKillCount;
        playLogData.downCount = playerResult.DownCount;
        playLogData.downCountNonFullCharge = playerResult.DownCountNonFullCharge;
        playLogData.charge = playerResult.ChargedKeyPower / 10.0f;
        playLogData.keyPowerGetCount = resultInfo.KeyPowertGetCount;
        playLogData.chainCount = playerResult.ChainCount;
        playLogData.maxEscapeTime = playerResult.MaxSurviveTime;
        playLogData.dangerPoint = playerResult.DangerPoint;

        var medals = resultData["medals"] as List<MedalDataParam>;
        playLogData.medals = new string[medals.Count];
        for (int i = 0; i < medals.Count; i++)
        {
            playLogData.medals[i] = medals[i].medalID;
        }

        playLogData.exp = (int)resultData["Exp"];
        playLogData.matchingRank = (int)playerResult.MatchingRank;
        playLogData.matchingPower = playerResult.MatchingPower;
        playLogData.charaId = userCustomize.SelectCharacterID;
        playLogData.charaLv = charaCustomize.GetLevel(playLogData.charaId);

        playLogData.mainSkillCount = resultInfo.MainSkillCount;
        playLogData.subSkillCount = resultInfo.SubSkillCount;
        playLogData.dashCount = resultInfo.DashCount;
        playLogData.shutterDestroy = playerResult.ShutterDestroyedCount;
        playLogData.shutterHit = playerResult.ShutterHitCount;
        playLogData.chatCount = resultInfo.ChatCount;
        playLogData.killGetter3ComboCount = playerResult.KillGetter3ComboCount;
        playLogData.escapeBlockCount = resultInfo.EscapeBlockCount[teamIndex];
        playLogData.warpCount = playerResult.WarpCount;
        playLogData.jumpPointCount = playerResult.JumpPointCount;
        playLogData.isAllChara = (bool)resultData["IsAllChara"];
        playLogData.MainSkillToKillCount = resultInfo.MainSkillToKill;
        playLogData.MainAbilityCount = resultInfo.MainAbilityCount;

        // ガチャ情報
        playLogData.gachaSelect = 0;
        playLogData.gachaId = "";
        if (m_SceneArguments.ContainsKey("gacha"))
        {
            var gachaResult = m_SceneArguments["gacha"] as Dictionary<object, object>;
            if (gachaResult.ContainsKey("consumeType"))
            {
                if ((UJKConsumeType)gachaResult["consumeType"] == UJKConsumeType.Point)
                {
                    playLogData.gachaSelect = 1;
                }
                else
                {
                    playLogData.gachaSelect = 2;
                }
                playLogData.gachaId = (string)gachaResult["gachaID"];
            }
        }

        playLogData.playCount = userPlay.PlayCount;
        playLogData.entryPlayCount = (int)m_SceneArguments["entry_play_count"];

		playLogData.modelCustomize = charaCustomize.GetModelParameter(userCustomize.SelectCharacterID);
        playLogData.subSkillId = charaCustomize.GetSkillID(userCustomize.SelectCharacterID);
		playLogData.ability1 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 1);
		playLogData.ability2 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 2);
		playLogData.ability3 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 3);
        if(resultInfo.ChangeSingleTimestamp != DateTimeOffset.MinValue)
        {
            playLogData.changeSingleTimestamp = resultInfo.ChangeSingleTimestamp.ToString();
        }
        else
        {
            playLogData.changeSingleTimestamp = "";
        }
        playLogData.trafic = resultInfo.Trafic;
        playLogData.latency = resultInfo.Latency;
        playLogData.frameTime = resultInfo.FrameTime;

        if(KamunityInstance.isEa3Boot)
        {
            var ngd = new NetGameData();
            string refId = "GUEST";
            if (UJKPlaySession.Instance.isCardEntry)
            {
                refId = UJKPlaySession.Instance.refId;
            }
            yield return ngd.CoSendPlayLog(refId, playLogData);
        }

        //CPUプレイログ
        if(UJKAgingPlayManager.EnableAging && myListIndex == 0)
        {
            //自分のエントリーナンバー以外の人が全部CPU
            for (int enInd = 0; enInd < 6; ++enInd)
            {
                if (enInd != myListIndex)
                {
                    if(resultInfo.ResultPlayerInfoList[enInd].IsCom)
                    yield return SendPlayLogCpu(enInd);
                }
            }
        }
    }

    IEnumerator SendPlayLogCpu(int entryNumber)
    {
        var resultInfo = m_SceneArguments["battle_result"] as IResultInfo;
        var resultData = m_SceneArguments["result"] as Dictionary<string, object>;

        int myListIndex = entryNumber;
        IResultPlayerInfo playerResult = resultInfo.ResultPlayerInfoList[myListIndex] as IResultPlayerInfo;

        bool WinFlag = playerResult.Team == resultInfo.WinTeam;

        var teamIndex = (int)playerResult.Team;
        var enemyIndex = (int)(playerResult.Team == GameConstants.Team.A ? GameConstants.Team.B : GameConstants.Team.A);
        var enemyRoleId = resultInfo.TeamRoles[enemyIndex];

        var userPlay = XrpcDataManager.Instance.UserPlay;
        var userCustomize = XrpcDataManager.Instance.UserCustomize;
        var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
        var model = charaCustomize.GetModelParameter(userCustomize.SelectCharacterID);


        var playLogData = new LocaPlayLogData();
        playLogData.modeSelect = (int)m_SceneArguments["mode_select"];
        playLogData.sakasamaFloorId = 0;
        if (m_SceneArguments.ContainsKey("sakasama_floor_id"))
        {
            playLogData.sakasamaFloorId = (int)m_SceneArguments["sakasama_floor_id"];
        }
        playLogData.matchingId = resultInfo.MatchingId;
        playLogData.stageId = (string)resultData["StageId"];
        playLogData.teamId = teamIndex; // 0:TaemA, 1:TeamB
        playLogData.humanCount = resultInfo.HumCount;
        playLogData.entryNumber = myListIndex;
        if (teamIndex == (int)GameConstants.Team.A)
        {
            playLogData.firstHito = resultInfo.aFirstRole == GameConstants.Role.Human ? 1 : 0;
        }
        else
        {
            playLogData.firstHito = resultInfo.bFirstRole == GameConstants.Role.Human ? 1 : 0;
        }

        if (resultInfo.IsDraw)
        {
            playLogData.result = 2;
        }
        else if (WinFlag)
        {
            playLogData.result = 0;
        }
        else
        {
            playLogData.result = 1;
        }
        playLogData.roleChangeCount = resultInfo.RoleChangeCount;
        playLogData.timeRemain = resultInfo.TimeRemain;
        playLogData.myTeamScore = resultInfo.MasterKeys[teamIndex] / 10.0f;
        playLogData.rivalTeamScore = resultInfo.MasterKeys[enemyIndex] / 10.0f;
        playLogData.contributePoint = (int)resultData["ContributePoint"];
        playLogData.isMvp = ((int)resultData["mvpEntryNumber"] == myListIndex);//# CPUの場合は自分が誰かを特定する方法がないので、どうもできない
        playLogData.mvpEntryNumber = (int)resultData["mvpEntryNumber"];
        playLogData.killCount = playerResult.KillGetterCount;
        playLogData.assistKillCount = playerResult.AssistKillCount;
        playLogData.downCount = playerResult.DownCount;
        playLogData.downCountNonFullCharge = playerResult.DownCountNonFullCharge;
        playLogData.charge = playerResult.ChargedKeyPower / 10.0f;
        playLogData.keyPowerGetCount = resultInfo.KeyPowertGetCount;
        playLogData.chainCount = playerResult.ChainCount;
        playLogData.maxEscapeTime = playerResult.MaxSurviveTime;
        playLogData.dangerPoint = playerResult.DangerPoint;

        playLogData.medals = new string[] { };//# CPUの場合、メダルの報酬など存在しない
        playLogData.exp = 0;//# CPUの場合、経験値取得など存在しない
        playLogData.matchingRank = (int)playerResult.MatchingRank;
        playLogData.matchingPower = playerResult.MatchingPower;
        playLogData.charaId = userCustomize.SelectCharacterID;
        playLogData.charaLv = charaCustomize.GetLevel(playLogData.charaId);

        playLogData.mainSkillCount = resultInfo.MainSkillCount;
        playLogData.subSkillCount = resultInfo.SubSkillCount;
        playLogData.dashCount = resultInfo.DashCount;
        playLogData.shutterDestroy = playerResult.ShutterDestroyedCount;
        playLogData.shutterHit = playerResult.ShutterHitCount;
        playLogData.chatCount = resultInfo.ChatCount;
        playLogData.killGetter3ComboCount = playerResult.KillGetter3ComboCount;
        playLogData.escapeBlockCount = resultInfo.EscapeBlockCount[teamIndex];
        playLogData.warpCount = playerResult.WarpCount;
        playLogData.jumpPointCount = playerResult.JumpPointCount;
        playLogData.isAllChara = (bool)resultData["IsAllChara"];
        playLogData.MainSkillToKillCount = resultInfo.MainSkillToKill;
        playLogData.MainAbilityCount = resultInfo.MainAbilityCount;

        // ガチャ情報
        playLogData.gachaSelect = 0;
        playLogData.gachaId = "";

        playLogData.playCount = userPlay.PlayCount;
        playLogData.entryPlayCount = (int)m_SceneArguments["entry_play_count"];

        playLogData.modelCustomize = charaCustomize.GetModelParameter(userCustomize.SelectCharacterID);
        playLogData.subSkillId = charaCustomize.GetSkillID(userCustomize.SelectCharacterID);
        playLogData.ability1 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 1);
        playLogData.ability2 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 2);
        playLogData.ability3 = charaCustomize.GetAbilityID(userCustomize.SelectCharacterID, 3);
        playLogData.trafic = resultInfo.Trafic;
        playLogData.latency = resultInfo.Latency;

        if (KamunityInstance.isEa3Boot)
        {
            var ngd = new NetGameData();
            string refId = $"CPU{entryNumber+1}";
            yield return ngd.CoSendPlayLog(refId, playLogData);
        }
    }

    IEnumerator CoSendIncomeLog()
    {
        if (!KamunityInstance.isEa3Boot)
        {
            yield break;
        }

        UJKPlaySession playSession = UJKPlaySession.Instance;
        NetGameData ngd = new NetGameData();
        string refID = playSession.isCardEntry ? playSession.refId : "";
        int auxBit = 0;
        if (m_SceneArguments.ContainsKey("gacha"))
        {
            var gachaResult = m_SceneArguments["gacha"] as Dictionary<object, object>;
            if (gachaResult.ContainsKey("consumeType"))
            {
                if ((UJKConsumeType)gachaResult["consumeType"] == UJKConsumeType.Point)
                {
                    auxBit = 1;
                }
                else
                {
                    auxBit = 5;
                }
            }
        }

        var info = CreditManager.GetTransInfoFromTestModeValue();
        int credit;
        int paseli;
        int icPoint;
        if (CreditManager.IsFreePlay())
        {
            credit = 0;
            paseli = 0;
            icPoint = 0;
        }
        else
        {
            credit = playSession.consumeCreditCount;
            paseli = playSession.consumePaseliPrice;
            icPoint = 100 * playSession.consumeCreditCount * info.coin2credit / info.up2credit;
        }

        yield return ngd.CoSaveIncomeData(
            refID,
            credit,
            icPoint,
            paseli,
            auxBit,
            playSession.continueCount,
            info.coin2credit,
            info.up2credit);

        playSession.ClearConsume();
    }

    static uint sendCount = 0;

    static DateTimeOffset m_FirstSendTime = DateTimeOffset.MinValue;
    static int m_SendCount = 0;

    IEnumerator CoSendMemoryStatus(string timing)
    {
        if (!KamunityInstance.isEa3Boot)
        {
            yield break;
        }

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (m_SendCount == 0)
        {
            TimeSpan offset = new TimeSpan(9, 00, 0);
            m_FirstSendTime = new DateTimeOffset(Avs.GetDateTime(KAMUNITY.AvsTypes.AVS_CLOCK.NETWORK) + offset, offset);
        }

        NetGameData ngd = new NetGameData();
        MemoryStatus data = new MemoryStatus();

        ++m_SendCount;
        data.bootTime = m_FirstSendTime.ToString();
        data.timing = timing;
        data.SendCount = m_SendCount;
        data.AllocatedMemoryForGraphicsDriver = UnityEngine.Profiling.Profiler.GetAllocatedMemoryForGraphicsDriver();
        data.MonoHeapSize = UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong();
        data.MonoUsedSize = UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
        data.TotalAllocatedMemory = UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong();
        data.TotalReservedMemory = UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong();
        data.TotalUnusedReservedMemory = UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemoryLong();

        if(KamunityInstance.isActive)
        {
            AvsTypes.gheap_statistics gheapStat = new AvsTypes.gheap_statistics();
            Avs.AvsGheapGetStat(gheapStat);
            data.avs_sz_bytes = gheapStat.sz_bytes;
            data.avs_total_free_block_size = gheapStat.total_free_block_size;
            data.avs_free_block_size = gheapStat.free_block_size;
            data.avs_minimize_free_block_size = gheapStat.minimize_free_block_size;
            data.avs_alloc_count = gheapStat.alloc_count;
            data.avs_free_count = gheapStat.free_count;
            data.avs_max_alloc_size = gheapStat.max_alloc_size;
        }

        if (KamunityInstance.isEa3Boot)
        {
            yield return ngd.CoSendMemoryStatus(data);
        }

        var log = new StringBuilder();
        log.AppendLine($"###MemoryStatus###");
        log.AppendLine($"bootTime:{data.bootTime}");
        log.AppendLine($"timing:{data.timing}");
        log.AppendLine($"SendCount:{data.SendCount}");
        log.AppendLine($"AllocatedMemoryForGraphicsDriver:{data.AllocatedMemoryForGraphicsDriver}");
        log.AppendLine($"MonoHeapSize:{data.MonoHeapSize}");
        log.AppendLine($"MonoUsedSize:{data.MonoUsedSize}");
        log.AppendLine($"TotalAllocatedMemory:{data.TotalAllocatedMemory}");
        log.AppendLine($"TotalReservedMemory:{data.TotalReservedMemory}");
        log.AppendLine($"TotalUnusedReservedMemory:{data.TotalUnusedReservedMemory}");
        if (KamunityInstance.isActive)
        {
            log.AppendLine($"avs_sz_bytes:{data.avs_sz_bytes}");
            log.AppendLine($"avs_total_free_block_size:{data.avs_total_free_block_size}");
            log.AppendLine($"avs_free_block_size:{data.avs_free_block_size}");
            log.AppendLine($"avs_minimize_free_block_size:{data.avs_minimize_free_block_size}");
            log.AppendLine($"avs_alloc_count:{data.avs_alloc_count}");
            log.AppendLine($"avs_free_count:{data.avs_free_count}");
            log.AppendLine($"avs_max_alloc_size:{data.avs_max_alloc_size}");
        }
        Debug.Log(log.ToString());
    }

    private void SettingSpringBone()
    {
        var manager = FindObjectOfType<SpringBoneJobManager>();
        if (manager == null)
        {
            return;
        }

        var data = SystemDataManager.Instance.VerificationSpringBone;
        if (data == null)
        {
            return;
        }

        manager.parallelMode = data.parallelMode;
        manager.waitjob = data.waitJob;
    }

    private void SettingAssetLoader()
    {
        var data = SystemDataManager.Instance.VerificationAssetLoader;
        if (data == null)
        {
            return;
        }

        AssetLoader.Instance.ExclusionWaitTime = data.exclusionWaitTime;
    }

    private void CheckServerTime()
    {
        if (KamunityInstance.isActive)
        {
            long ntpTime = (long)Avs.TimeGet(KAMUNITY.AvsTypes.AVS_CLOCK.NTP);
            long nicTime = (long)Avs.TimeGet(KAMUNITY.AvsTypes.AVS_CLOCK.NETWORK);
            DateTime ntpDt = DateTimeOffset.FromUnixTimeSeconds(ntpTime).DateTime;
            DateTime nicDt = DateTimeOffset.FromUnixTimeSeconds(nicTime).DateTime;
            double diffSec = ntpTime - nicTime;

#if !AESDK_SHIPPING
            float threshold = 15f;
#else
            float threshold = UJKNET.XrpcSystemDataManager.Instance.SystemCommon.allowableTimeDifferenceSeconds;
#endif
            if (Mathf.Abs((float)diffSec) > threshold)
            {
                Debug.LogError($"サーバー時間に乖離がある ntp:{ntpTime}({ntpDt.ToString()}) server:{nicTime}({nicDt.ToString()})");
            }
        }
    }

    private IEnumerator CoSendIOCount(UJKIOCount ioCnt)
    {
        if (!KamunityInstance.isEa3Boot)
        {
            yield break;
        }


        var nd = new NetGameData();
        var data = new OneGameIOCount();

        data.gameStartTime = ioCnt.StartTime.ToString("yyyy-MM-dd HH:mm:ss");
        data.AnalogStickOp_U = ioCnt.getIOCount(IOCounter.Kind.AnalogStick_U);
        data.AnalogStickOp_D = ioCnt.getIOCount(IOCounter.Kind.AnalogStick_D);
        data.AnalogStickOp_L = ioCnt.getIOCount(IOCounter.Kind.AnalogStick_L);
        data.AnalogStickOp_R = ioCnt.getIOCount(IOCounter.Kind.AnalogStick_R);
        data.JoyStickButtonOp = ioCnt.getIOCount(IOCounter.Kind.JoyStickButton);
        data.TrackballOp_X = ioCnt.getIOCount(IOCounter.Kind.TrackballOp_X);
        data.TrackballOp_Y = ioCnt.getIOCount(IOCounter.Kind.TrackballOp_Y);
        data.TrackballMv_X = ioCnt.getIOCount(IOCounter.Kind.TrackballMv_X);
        data.TrackballMv_Y = ioCnt.getIOCount(IOCounter.Kind.TrackballMv_Y);

        yield return nd.CoSendOneGameIOCount(data);
    }

    IEnumerator CoAddSubScene(string scene_name, object scene_arg)
    {
        // サブシーン
        yield return co_scene_stack(scene_name, scene_arg, null, null);
    }

    IEnumerator CoRemoveSubScene(string scene_name)
    {
        for (var i = 0; i < childSceneCount; i++)
        {
            var ss = GetChildScene(i);
            if (ss.name.CompareTo(scene_name) == 0)
            {
                yield return ss.CoExit();
                yield break;
            }
        }

        // 直接ロードされているのをアンロード
        var scene = SceneManager.GetSceneByName(scene_name);
        if (scene.IsValid())
        {
            yield return SceneLoader.UnloadSceneAsync(scene);
        }
    }

    static void SetStrageInfo(ref StrageInfo info, string driveName)
    {
        info.total = 0;
        info.free = 0;
        info.user_free = 0;
        try
        {
            ulong lpFreeBytesAvailableToCaller;
            ulong lpTotalNumberOfBytes;
            ulong lpTotalNumberOfFreeBytes;
            var ret = GetDiskFreeSpaceExA(driveName + @":\", out lpFreeBytesAvailableToCaller, out lpTotalNumberOfBytes, out lpTotalNumberOfFreeBytes);
            if (ret != 0)
            {
                info.total = lpTotalNumberOfBytes;
                info.user_free = lpFreeBytesAvailableToCaller;
                info.free = lpTotalNumberOfFreeBytes;
            }
        }
        catch { }
    }
}
