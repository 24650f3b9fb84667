/*
 * Drives the whole entry sequence by stacking one entry scene after another and waiting for each
 * to unload, using EntrySceneData as the static state that those scenes and this root share. Start
 * resets that state and launches CoMain. CoMain wipes out the screens, reads the card, fetches
 * server system data, runs either the sign-up or the log-in path, then the name or profile scene
 * and the coin steps. A failing step writes a BREAK_ENTEY code, and later steps check it and skip.
 * The run then checks out, shows an error and exits with sceneReturn false.
 */
using ChaseGame.System;
using ChaseGame.Timer;
using ChaseGame.UserData;
using KAMUNITY;
using static KAMUNITY.XrpcModuleCardmng;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

using UJKNET;

namespace ChaseGame.Entry
{
public class EntryRoot : SceneStackBase
{
    const string c_bgmName = "BGM_MENU1";
    /// <summary>
    /// Terms-of-service version that IsAcceptTOS checks and AcceptTOS writes on the log-in and
    /// new-data paths.
    /// </summary>
    const int AcceptVersion = 2;

    [SerializeField] ChaseGame.Timer.TimerSystem m_timer;
    [SerializeField] TimerObject m_timerObject;

    [SerializeField] Transform m_subCanvas;

    /// <summary>
    /// When true, CoMain skips every card, log-in and coin step and exits with sceneReturn true.
    /// </summary>
    [SerializeField] bool m_isEntrySceneSkip = false;

    [SerializeField] private EntryErrorDialog entryErrorDialog;

    [SerializeField]
    AnnouceWaitConnection annouceWaitConnection = null;

    void Start()
    {
        // Reset clears BreakEntry and the timer and canvas references, so it must run before the
        // assignments below.
        EntrySceneData.Reset();
        EntrySceneData.SubCanvas = m_subCanvas;
        EntrySceneData.TimerSystem = m_timer;

        EntrySceneData.TimerSystem.PauseTimer();
        EntrySceneData.TimerObject = m_timerObject;
        EntrySceneData.UserCode = UJKPlaySession.Instance.cardUid;
        // Reset leaves this false; setting it true sends CoMain down the card-reading branch
        // rather than the guest branch.
        EntrySceneData.IsNetworkConnection = true;
        EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.NON;
        UJKAudio.PlayMenuBgm(c_bgmName);

        GimmickManager.Instance.PlayGimmick(GimmickPattern.BOOT);

        StartCoroutine(CoMain());
    }

    private void OnDestroy()
    {
        // 参照を捨てておかないと入場動画再生中に参照が切れて再生が故障するのでnullにしておく

        EntrySceneData.TimerSystem = null;
        EntrySceneData.TimerObject = null;

        base.OnDestroy();
    }

    private void OnEnable()
    {
        var xrpc = XrpcDataManager.Instance;
        if (xrpc != null)
        {
            // Subscribed here and removed in OnDisable, so the announcement is driven only while
            // this object is enabled. Both sides tolerate a missing XrpcDataManager instance.
            xrpc.OnChangeConnectionState += OnChangeConnectionState;
        }
    }

    private void OnDisable()
    {
        var xrpc = XrpcDataManager.Instance;
        if (xrpc != null)
        {
            xrpc.OnChangeConnectionState -= OnChangeConnectionState;
        }
    }

    private IEnumerator CoMain()
    {
        // マスターデータのロード
        MasterDataManager.LoadMasterData();

        // The tap effect stays off for the whole sequence and is turned back on just before Exit,
        // on both the success and the failure endings.
        var tapEffect = FindObjectOfType<TapEffect>();
		tapEffect.enableEffect = false;
        WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.ALL);

        yield return (WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL));

        if (m_isEntrySceneSkip == false && DebugIO.TurboSkip == false)
        {
			if(EntrySceneData.IsNetworkConnection)
			{
				// カード読み込み
				yield return CoWaitStep();

				// Server側のシステムデータを取得
				yield return CoGetServerSystemData();

				// A guest, or a break from card scanning or system data, skips the account steps.
				// A break here also skips the coin step below and ends in the failure branch.
				if (!EntrySceneData.IsGuestPlayer && EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
				{
					// 新規・非新規
					if (EntrySceneData.IsNewEaUser)
					{
						yield return CoSignUpStep();
					}
					else
					{
						yield return CoLogInStep();
					}

					// Players whose name change count is still zero go to name entry; others see
					// their player data. After a break both calls do nothing, because CoExcevScene
					// plays scenes only while BreakEntry is NON.
					if (XrpcDataManager.Instance.UserCustomize.ChangeNameCount != 0)
					{
						yield return CoShowPlayerData();
					}
					else
					{
						yield return CoSetPlayerName();
					}
				}
			}
			else
			{
				// ゲストプレイヤーの場合
				EntrySceneData.IsGuestPlayer = true;

				// Server側のシステムデータを取得
				yield return CoGetServerSystemData();
			}

            // 利用規約同意＆紐づけ関係なく行う処理
            if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
            {
                if(EntrySceneData.IsGuestPlayer)
                {
                    XrpcDataManager.Instance.UserCustomize.SetDefaultData();
                }
                // EAコインチェックイン
                yield return CoEaCoinStep();
            }
        }

        // A break reaches this point only when it was set outside a scene, for example by a save,
        // load, bind or system-data fetch. A break detected right after a scene is handled inside
        // CoExcevScene, which never returns.
        if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
        {
            // 入場シーン全体の戻り値
			userData.sceneReturn = true;
        }
        else
        {
            // チェックアウト
            yield return XrpcDataManager.Instance.CoCheckOut();
            // エラー表示
            yield return entryErrorDialog.DispErrorDialog(EntrySceneData.BreakEntry);
			userData.sceneReturn = false;
        }

        // The main screen wipes in while the menu screen fades, and Exit is called only after both
        // have finished.
        WipeManager.Instance.WipeIn(WipeType.WIPE, WipeManager.ScreenFlag.MAIN_SCREEN, isUseScreenShot: false);
        WipeManager.Instance.WipeIn(WipeType.FADE, WipeManager.ScreenFlag.MENU_SCREEN, isUseScreenShot: false);
        yield return (WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL));
		tapEffect.enableEffect = true;

        Exit();
    }

	/// <summary>
	/// カード読み込みシーンを再生して結果をセットする
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoWaitStep()
	{
		yield return CoExcevScene("EntryCardScan");
	}

	/// <summary>
	/// 新規の場合に行うステップシーンを再生して結果をセットする
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoSignUpStep()
	{
		// 利用規約（初期同意）シーンを再生して結果をセットする
		yield return CoExcevScene("EntryTOS");

		// PIN設定シーンを再生して結果をセットする
		yield return CoExcevScene("EntrySignUpSetPIN");

		if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
		{
			// 新規データのセーブ
			yield return coSaveNewData();
			// Saving and loading set BREGISTRY on failure. Returning early also skips the guide
			// scene, and CoMain then shows the error.
			if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
			{
				yield break;
			}

			// ユーザーデータのロード
			yield return coLoadUserData();
			if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
			{
				yield break;
			}
		}

		// ルール説明シーンを再生して結果をセットする
		yield return CoExcevScene("EntrySignUpGuide");
	}

	/// <summary>
	/// 非新規の場合に行うステップシーンを再生して結果をセットする
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoLogInStep()
	{
		// 認証シーンを再生して結果をセットする
		yield return CoExcevScene("EntryPINCheck");

		// 認証後エラーのであれば利用規約と再紐づけを行う
		if (!UJKPlaySession.Instance.binded ||
			UJKPlaySession.Instance.expired ||
			!XrpcDataManager.Instance.UserPlay.IsAcceptTOS(AcceptVersion))
		{
			// 利用規約シーンを再生して結果をセットする
			yield return CoExcevScene("EntryTOS");
			if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
			{
				// A player who never accepted any terms gets fresh data saved and loaded, as on
				// sign-up; otherwise only the accepted version is raised to AcceptVersion.
				if (XrpcDataManager.Instance.UserPlay.IsNeverAccept())
				{
					// 新規データのセーブ
					yield return coSaveNewData();
					if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
					{
						yield break;
					}

					// ユーザーデータのロード
					yield return coLoadUserData();
					if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
					{
						yield break;
					}
				}
				else
				{
					// 利用規約だけ更新する（エラー時も無視する）
					XrpcDataManager.Instance.UserPlay.AcceptTOS(AcceptVersion);
				}

				// ErrorType holds whatever the preceding save, load or terms update left. Http404
				// counts as success, and any other error becomes BREGISTRY without binding.
				var errorType = XrpcDataManager.Instance.ErrorType;
				if (errorType == XrpcMethodErrorType.None || errorType == XrpcMethodErrorType.Http404)
				{
					if (!UJKPlaySession.Instance.binded ||
						UJKPlaySession.Instance.expired)
					{
						// カード紐付け
						yield return CoBindModel();
					}
				}
				else
				{
					// エラー
					EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BREGISTRY;
				}
			}
		}
	}

	/// <summary>
	/// EAコインステップを再生して結果をセットする
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoEaCoinStep()
	{
		// Without Paseli the entry end is announced and HasEaCoinError is set, but the consume
		// scene still plays. The play count is incremented only when no scene in this step ended
		// in a break, since CoExcevScene does not return after one.
		if (UJKPlaySession.Instance.IsPaseliEnable())
		{
			// EAコインチェックインを行い結果をセットする
			yield return CoExcevScene("EaCoinCheckIn");
		}
		else
		{
			UJKPlaySession.Instance.NoticeEntryEnd();
			EntrySceneData.HasEaCoinError = true;
		}

		// EAコインをコンシュームする
		yield return CoExcevScene("EaCoinConsume");

		// プレイ回数を増やす
		XrpcDataManager.Instance.UserPlay.IncrementPlayCount();
	}

	private IEnumerator CoBindModel()
    {
        bool isFinish = false;

        // The request is asynchronous. The callback records a failed bind as BREGISTRY and raises
        // isFinish, and the coroutine resumes only after that has happened.
        XrpcMethodBindmodel.Request("", UJKPlaySession.Instance.refId, false,
			(xrpc, res, cb_param) =>
			{
				if (xrpc.Status.HasError())
				{
					EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BREGISTRY;
				}
				else
				{
					Debug.Log("Bind Model Status : success");
				}
				isFinish = true;
			}, null);
        yield return new UnityEngine.WaitUntil(() => isFinish);
    }

    private IEnumerator CoSetPlayerName()
    {
        yield return CoExcevScene("EntryNameSet");
    }

    private IEnumerator CoShowPlayerData()
    {
        yield return CoExcevScene("EntryShowPlayerData");
    }

	/// <summary>
	/// Serverのシステムデータを取得
	/// </summary>
    public static IEnumerator CoGetServerSystemData()
    {
		// Public and static, this method reports only through BreakEntry. A failed system-data
		// fetch sets E_LOAD, but the gacha and ranking fetches still run. A gacha error other than
		// Http404 ends the method before the ranking fetch.
		var systemManager = SystemDataManager.Instance;

		var saveAct = new CallbackReceiver<SystemDataManager.Result>();
		systemManager.GetSystemData(saveAct.Callback);
		yield return saveAct;

		if (saveAct.result != SystemDataManager.Result.Success)
		{
			EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.E_LOAD;
		}

		if (!EntrySceneData.IsGuestPlayer)
		{
			var openRanking = systemManager.OpenRanking;
			string rankingID = openRanking?.ranking_id ?? "";

			var gachaConfig = systemManager.GachaConfig;
			var avoidList = gachaConfig?.avoid_list;

			// ガチャデータを取得
			yield return XrpcDataManager.Instance.CoLoadOnlyGachaData(avoidList);
			if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.None && XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.Http404)
			{
				EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.E_LOAD;
				yield break;
			}
		}

		// ランキングデータの取得
		if (SystemDataManager.Instance.OpenRanking != null)
		{
			// The ranking request uses Identifier, while the gacha and load calls pass ranking_id.
			var rankingID = SystemDataManager.Instance.OpenRanking.Identifier;
			var saveAct2 = new CallbackReceiver<SystemDataManager.Result>();
			RankingDataManager.Instance.GetRankingData(rankingID, saveAct2.Callback);
			yield return saveAct2;

			if (saveAct2.result != SystemDataManager.Result.Success)
			{
				EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.E_LOAD;
			}
		}
	}

	/// <summary>
	/// シーンを再生して結果をセットする
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoExcevScene(string name)
	{
		// Once a break is set, every later scene request is a no-op, so callers can chain steps
		// without checking after each one.
		if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NON)
		{
			Debug.Log("entry " + name + " start");
			yield return co_scene_stack(name);
			// The return of co_scene_stack is not enough; the step ends only when the named scene
			// is no longer loaded.
			yield return new WaitWhile(() => SceneManager.GetSceneByName(name).IsValid());
			Debug.Log("entry " + name + " end");

			//break ならエラーの処理する
			if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
			{
				// 入場シーン全体の戻り値
				userData.sceneReturn = false;

				// エラー表示
				yield return entryErrorDialog.DispErrorDialog(EntrySceneData.BreakEntry);

				// チェックアウト
				yield return XrpcDataManager.Instance.CoCheckOut();

				// On this path only the main screen wipes in.
				WipeManager.Instance.WipeIn(WipeType.WIPE, WipeManager.ScreenFlag.MAIN_SCREEN, isUseScreenShot: false);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
				FindObjectOfType<TapEffect>().enableEffect = true;

				Exit();

				// After Exit the coroutine is parked forever, so no caller step, including
				// CoMain's own ending, runs after a scene breaks.
				while (true)
				{
					yield return null;
				}
			}
		}
	}

    private IEnumerator coSaveNewData()
    {
        // Creates new user data, reports a card registration, marks terms version 2 as accepted
        // and saves everything. Any save error, Http404 included, becomes BREGISTRY.
        XrpcDataManager.Instance.SetNewData();
        AcPosev.Report(AcPosevType.CARD_REGISTER);

        XrpcDataManager.Instance.UserPlay.AcceptTOS(AcceptVersion);

        yield return XrpcDataManager.Instance.CoSaveAll(true);
        if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.None)
        {
            EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BREGISTRY;
        }
    }

    private IEnumerator coLoadUserData()
    {
		var systemManager = SystemDataManager.Instance;

		var openRanking = systemManager.OpenRanking;
		string rankingID = openRanking?.ranking_id ?? "";

		var gachaConfig = systemManager.GachaConfig;
		var avoidList = gachaConfig?.avoid_list;

        yield return XrpcDataManager.Instance.CoLoadAll(rankingID, avoidList);
        // Unlike check-in, any load error here, Http404 included, fails registration.
        if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.None)
        {
            EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BREGISTRY;
        }
    }

    void OnChangeConnectionState(ConnectionType type, bool isActive)
    {
        // Only the two system-data connection types show or hide the wait announcement; other
        // types are ignored.
        if (type == ConnectionType.ENABLE_GET_SYSTEM_DATA || type == ConnectionType.GET_SYSTEM_DATA)
        {
            if (isActive)
            {
                annouceWaitConnection.Display();
            }
            else
            {
                annouceWaitConnection.Hide();
            }
        }
    }
}

/// <summary>
/// Static state shared by the entry root and every stacked entry scene. It persists across scenes,
/// so EntryRoot.Start resets it on each entry.
/// </summary>
public static class EntrySceneData
{
    public enum BREAK_ENTEY
    {
        /// <summary>
        /// NONE and BNON are aliases of NON, value 0. The codes after them count up from 1, so
        /// BTIMEOUT is 1 and BCONSUME is 11.
        /// </summary>
        NON = 0,
        NONE = NON,
        BNON = NON,
        BTIMEOUT,               // タイムアウト
        BCONNECTION,            // 通信エラー
        BDISAGREE,              // 規約に同意しない
        BREGISTRY,              // カードNO.の連携失敗
        BINCORRECTPIN,          // PIN番号の誤り
        BAUTH,                  // ユーザー認証失敗
        BCANSEL,                //ゲストでプレイ
        BCONTENTS,              // コンテンツ利用権限が無い
        BOLD_VERSION,           //古いバージョン
        E_LOAD,                 //ロードの失敗
        BCONSUME,      			//コンシュームが失敗
    }

    public static BREAK_ENTEY BreakEntry { get; set; }
    public static bool HasEaCoinError { get; set; }
    public static bool IsNetworkConnection { get; set; }
    public static bool IsNewEaUser { get; set; }
    public static bool IsGuestPlayer { get; set; }
    public static CardUid UserCode { get; set; }
    public static string SerialNumber { get; set; }
    public static ChaseGame.Timer.TimerSystem TimerSystem { get; set; }

    public static TimerObject TimerObject { get; set; }

    /// <summary>
    /// Filled by the PIN step from the finished dialog.
    /// </summary>
    public static string CardPass { get; set; }

    public static Transform SubCanvas { get; set; }

    public static CardInfo ReadCardInfo { get; set; }

    /// <summary>
    /// The backing fields are static, so every CardInfo value, including the copy returned by
    /// ReadCardInfo, reads the same data. That is why ReadCardInfo.Init() in Reset clears the data
    /// even though it runs on a copy.
    /// </summary>
    public struct CardInfo
    {
        static bool binded;
        public bool Binded
        {
            get
            {
                return binded;
            }
        }
        static string refID;
        public string RefID
        {
            get
            {
                return refID;
            }
        }
        static string dataID;
        public string DataID
        {
            get
            {
                return dataID;
            }
        }
        public void Init()
        {
            binded = false;
            refID = string.Empty;
            dataID = string.Empty;
        }
        public void Set(bool receive_binded, string receive_refID, string receive_dataID)
        {
            binded = receive_binded;
            refID = receive_refID;
            dataID = receive_dataID;
        }
    }

    public static void Reset()
    {
        IsNetworkConnection = false;
        IsNewEaUser = false;
        IsGuestPlayer = false;
        BreakEntry = BREAK_ENTEY.NON;
        HasEaCoinError = false;
        UserCode = null;
        SerialNumber = "";
        CardPass = string.Empty;
        TimerSystem = null;
        TimerObject = null;
		ReadCardInfo.Init();
        SubCanvas = null;
    }

	public const string c_sfxEntryEpass1Name = "SFX_SYS_EPASS1";
	public const string c_sfxEntryEpass2Name = "SFX_SYS_EPASS2";
	public const string c_sfxEntryInputName = "SFX_SYS_INPUT1";
	public const string c_sfxEntryStartName = "SFX_SYS_START1";
}
}
