/*
 * Runs a gacha screen as one chain of coroutines: setup and fade-in, choosing a schedule, choosing
 * a draw count, a server draw, coin consumption, applying the received items to user data, showing
 * the results, then a wipe and exit. Each phase gates the next through the select and count
 * panels' IsCancel, GameOverReserve, m_networkFailed and m_consumeFailed, and CoTerm runs
 * whichever branch stops the chain. The selection phases share one TimerSystem; when it expires,
 * the current menu choice is decided, and while a menu is open, credit callbacks reset it. The
 * controller can come from the scene arg, and it holds the draw result that ApplyGachaItem reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UJKAdC;
using ChaseGame.System;
using ChaseGame.ScoreTypes;
using ChaseGame.Timer;
using UJKNET;
using UjkXrpcModuleTypes = UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// Relies on SceneStackBase for userData (sceneArg in, sceneReturn out), Exit and OnDestroy.
	/// </summary>
	public class GachaScene : SceneStackBase
	{
		private const string BGM_LABEL = "BGM_GACYA1";		///< BGMラベル
		private const string SKIP_SE_LABEL = "SFX_SYS_INPUT1";		///<GachaSE
		/// <summary>
		/// Used as the pause after the gacha menu closes, the delay before count input is read, and
		/// CoWait's default skip delay.
		/// </summary>
		private const float SKIP_INTERVAL = 0.5f;		///< メッセージスキップの待ち時間

		/// <summary>
		/// When either selection timer runs out, an open detail panel is closed first, and on a
		/// later frame Decide applies whatever is currently selected.
		/// </summary>
		private const float GACHA_SELECT_TIME = 30f;		///< ガチャ選択のタイムアウト時間
		private const float GACHA_KAISU_TIME = 30f;		///< ガチャ回数選択のタイムアウト時間
		private const float GACHA_SHUTTER_TIME = 3f;		///< ガチャのシャッターが閉じるまでの時間
		/// <summary>
		/// Used both as the restarted timer length and as the wait length in CoWait.
		/// </summary>
		private const float GACHA_GOREN_RESULT_TIME = 10f;		///< ごうちゃんハウス結果タイムアウト時間
		private const float GET_KAKERA_TIME = 5f;		///< カケラ獲得時の時間
		private const float GET_CHARA_TIME = 20f;		///< ドレス獲得時の時間
		/// <summary>
		/// Passed to the network error dialog as its timeout.
		/// </summary>
		private const float ERROR_MESSAGE_TIME = 10f;		///< メッセージダイアログのタイムアウト時間

		[SerializeField] private RectTransform m_mainCanvas;    ///< キャンバス

		[SerializeField] private Timer.TimerSystem m_timerSystem;    ///< タイマー
		[SerializeField] private Timer.TimerObject m_timerObject;    ///< タイマーオブジェクト

		[SerializeField] private GameObject m_loadingObject;    ///< ローディングオブジェクト
		[SerializeField] private Animator m_grayScreenAnimator; ///< 画面が暗くなるアニメ
		/// <summary>
		/// Its listener is added in CoInit and removed in OnDestroy; it is hidden when the gacha
		/// menu decides and in CoCloseGachaDetail.
		/// </summary>
		[SerializeField] private Button m_GachaDetailButton; // カケラ詳細遷移ボタン

		[SerializeField] private Button m_ButtonCancel; // キャンセルボタン
		/// <summary>
		/// Given to CoWait as a skip button and to GachaResult during the main result.
		/// </summary>
		[SerializeField] private Button m_ButtonNext;// めくるボタン
		/// <summary>
		/// Hidden in CoInit and shown again only when the gacha menu opens without a game-over
		/// reservation.
		/// </summary>
		[SerializeField] private Button m_ButtonSyoji;// てん吉操時間中のみ表示
	
		[SerializeField] private GachaSelect m_gachaSelect;
		[SerializeField] private GachaKaisu m_gachaKaisu;
		[SerializeField] private GachaResult m_gachaResult;
		[SerializeField] private GachaDetail m_GachaDetail;


		/// <summary>
		/// Built by ApplyGachaItem with one entry per "1", "2" or "EXCHANGED" receipt, in receipt
		/// order, then read by CoGachaResult and GachaResult.
		/// </summary>
		private List<GachaResultData> m_gachaResultData;
		/// <summary>
		/// One drawn item, with the bonus, additional and exchange data attached to it in
		/// ApplyGachaItem.
		/// </summary>
		public class GachaResultData
		{ 
			public string baseID;
			public bool isGetAdditionalyItem;
			public bool isOmakeGet;
			public string omakeBaseID;
			public string additionalyItemBaseId;
			public bool isExchanged;//交換品
			public string exchagedBaseID;

			/// <summary>
			/// Filled by reference only when a bonus or exchange receipt is attached to this entry
			/// in the second pass; otherwise they stay 0.
			/// </summary>
			public int beforeVal;
			public int afterVal;
		}
		/// <summary>
		/// Set from the draw callback in CoNetwork; when it is true, CoMain skips consumption and
		/// results.
		/// </summary>
		private bool m_networkFailed; // 通信失敗
		private bool m_consumeFailed; // 消費失敗
		/// <summary>
		/// 開始処理
		/// </summary>
		private void Start()
		{
			// Falls back to a new GachaControll when the scene arg is null or is not an
			// IGachaControll.
			m_GachaControll = userData.sceneArg as IGachaControll;
			if (m_GachaControll == null)
				m_GachaControll = new GachaControll();
			StartCoroutine(CoMain());
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		void OnDestroy()
		{
			m_GachaDetailButton.onClick.RemoveListener(OnKakeraShosai);
			// Does nothing if the selection phases already unsubscribed.
			RemoveCreditCallback();
			base.OnDestroy();
		}

		/// <summary>
		/// メイン処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoMain()
		{
			yield return StartCoroutine(CoInit());
			yield return StartCoroutine(CoFadeIn());
			yield return StartCoroutine(CoGachaSelect());
			// With a game-over reservation the menu never opens, so only the message is shown
			// before CoTerm.
			if (!m_gachaSelect.IsCancel && !GameOverReserve.isReserved)
			{ 
				UJKPlaySession.Instance.VirtualCoinFix();

				yield return StartCoroutine(CoKaisuSelect());
				// Runs even when count selection was cancelled, so the detail panel is closed
				// before any exit.
				yield return CoCloseGachaDetail();
				if (!m_gachaKaisu.IsCancel)
				{
					yield return StartCoroutine(CoNetwork());
					if (!m_networkFailed) // 回線エラー
					{
						// Coins are consumed only after the draw succeeded; a failed consumption
						// leaves the drawn results unapplied.
						yield return StartCoroutine(CoConsume());
						if (!m_consumeFailed) // 消費エラー
						{
							// Must run before CoGachaResult, which reads m_gachaResultData.
							ApplyGachaItem();
							yield return StartCoroutine(CoGachaResult());
						}
					}
				}
			}
			// Reached on every path, cancelled or failed.
			yield return StartCoroutine(CoTerm());
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoInit()
		{
			// Waits one frame before setup.
			yield return null;
			UJKAudio.PlayMenuBgm(BGM_LABEL);
			GimmickManager.Instance.PlayGimmick(GimmickPattern.Gacha);
			m_ButtonCancel?.gameObject.SetActive(false);
			m_ButtonSyoji?.gameObject.SetActive(false);
			if (m_loadingObject != null)
			{
				m_loadingObject.SetActive(false);
			}

			GachaScheduleData data = null;
			GachaScheduleData dataG2 = null;
			// The last schedule of type "1" and the last of type "2" win; other types are ignored.
			foreach (GachaScheduleData i in m_GachaControll.GetGachaScheduleList())
			{
				if (i.gachaType == "1")
					data = i;
				else if (i.gachaType == "2")
					dataG2 = i;
			}
			// When only a type "2" schedule exists, it moves into the GACHA1 slot and GACHA2 gets
			// null, e.g. list {"2":B} gives GACHA1=B, GACHA2=null.
			if (data == null && dataG2 != null)
			{
				data = dataG2;
				dataG2 = null;
			}
			m_gachaSelect?.SetGachaInfo(GachaSelect.MENU.GACHA1, data);
			m_gachaSelect?.SetGachaInfo(GachaSelect.MENU.GACHA2, dataG2);
			m_GachaDetailButton?.onClick.AddListener(OnKakeraShosai);
		}

		/// <summary>
		/// フェードイン処理
		/// </summary>
		/// <returns></returns>
		IEnumerator CoFadeIn()
		{
			WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Main | WipeManager.ScreenFlag.Sub);
			yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Main | WipeManager.ScreenFlag.Sub);
		}
		/// <summary>
		/// ギャチャ詳細を閉じる
		/// </summary>
		/// <returns></returns>
		IEnumerator CoCloseGachaDetail()
		{
			// Close is repeated every frame until the panel reports CLOSE.
			m_GachaDetailButton.gameObject.SetActive(false);
			while (m_GachaDetail.status != GachaDetail.STATUS.CLOSE)
			{
				m_GachaDetail.Close();
				yield return null;
			}
		}

		/// <summary>
		/// ガチャを選択する
		/// </summary>
		/// <returns></returns>
		IEnumerator CoGachaSelect()
		{
			if (GameOverReserve.isReserved)
			{
				// The player only sees the reservation message; nothing is selected, and CoMain
				// then skips to CoTerm.
				CallbackReceiver callback = new CallbackReceiver();
				BillingDialog.CreateGameOverReserveMessage(m_mainCanvas, UJKConsumeType.GACHA1, callback.Callback);
				yield return callback;
			}
			else
			{
				m_ButtonSyoji?.gameObject.SetActive(true);
				GachaSelect.MENU menu = GachaSelect.MENU.CANCEL;
				// The cursor starts on CANCEL; the decide callback disables and hides the detail
				// button.
				m_gachaSelect.Open(menu, m_ButtonCancel, _menu => {
					m_GachaDetailButton.interactable = false;
					m_GachaDetailButton.gameObject.SetActive(false);
				});
				// Lets coin or service input reset the selection timer while the menu is open.
				AddCreditCallback();
				m_timerSystem.StartTimer(GACHA_SELECT_TIME);
				m_timerObject.PlayCountSfx();
				// Input is ignored for the first second after opening.
				yield return new WaitForSeconds(1.0f);
				while (m_gachaSelect.IsOpen)
				{
					// GACHA1,GACHA2選択
					if (m_timerSystem.IsFinish)		// タイムアウト
					{
						if (m_GachaDetail.status != GachaDetail.STATUS.CLOSE)
						{
							m_GachaDetail.Close();
						}
						else
						{
							m_gachaSelect.Decide();
						}
					}
					else if(m_GachaDetail.status == GachaDetail.STATUS.CLOSE)
					{
						// 決定
						if (UJKIO.IsDecideTrigger() && m_gachaSelect.SelectMenu != GachaSelect.MENU.CANCEL)
						{
							m_gachaSelect.Decide();
						}
						// 選択
						else if (UJKIO.IsTrigger(BooleanInputType.UpButtonLeft))
						{
							m_gachaSelect.Select(GachaSelect.MENU.GACHA1);
						}
						else if (UJKIO.IsTrigger(BooleanInputType.DownButtonLeft))
						{
							m_gachaSelect.Select(GachaSelect.MENU.GACHA2);
						}
					}
					yield return null;
				}
				// Timer paused and credit callbacks removed before the next phase restarts them.
				m_timerSystem.PauseTimer();
				RemoveCreditCallback();
				yield return new WaitForSeconds(SKIP_INTERVAL);
				yield break;
			}
		}

		/// <summary>
		/// ガチャ回数選択
		/// </summary>
		/// <returns></returns>
		IEnumerator CoKaisuSelect()
		{
			GachaScheduleData data = m_gachaSelect.GetGachaScheduleData();
			// Whether the bonus can be obtained decides what the count panel shows.
			bool isOmakeGettable = m_GachaControll.IsOmakeGettable(data);
			m_gachaKaisu.SetGachaInfo(data, isOmakeGettable);
			AddCreditCallback();
			m_timerSystem.StartTimer(GACHA_KAISU_TIME);
			m_timerObject.PlayCountSfx();
			// Opens the count panel with the cursor on CANCEL, as the gacha menu does.
			m_gachaKaisu.Open(GachaKaisu.MENU.CANCEL, m_ButtonCancel);
			yield return new WaitForSeconds(SKIP_INTERVAL);
			while (m_gachaKaisu.IsOpen)
			{
				if (m_timerSystem.IsFinish)     // タイムアウト
				{
					if (m_GachaDetail.status != GachaDetail.STATUS.CLOSE)
					{
						m_GachaDetail.Close();
					}
					else
					{
						m_gachaKaisu.Decide();
					}
				}
				else if(m_GachaDetail.status == GachaDetail.STATUS.CLOSE)
				{
					// 決定
					if (UJKIO.IsDecideTrigger() && m_gachaKaisu.SelectMenu != GachaKaisu.MENU.CANCEL)
					{
						m_gachaKaisu.Decide();
					}
					// 選択
					else if (UJKIO.IsTrigger(BooleanInputType.UpButtonLeft))
					{
						// Up selects SINGLE and down selects GOREN; CoNetwork and CoConsume both
						// read this choice later.
						m_gachaKaisu.Select(GachaKaisu.MENU.SINGLE);
					}
					else if (UJKIO.IsTrigger(BooleanInputType.DownButtonLeft))
					{
						m_gachaKaisu.Select(GachaKaisu.MENU.GOREN);
					}

				}
				yield return null;
			}
			m_timerSystem.PauseTimer();
			RemoveCreditCallback();
		}

		/// <summary>
		/// コイン消費
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoConsume()
		{
			UJKConsumeType consumeType;
			// SINGLE maps to GACHA1 and any other choice to GACHA10.
			if (m_gachaKaisu.SelectMenu == GachaKaisu.MENU.SINGLE)
			{
				consumeType = UJKConsumeType.GACHA1;
			}
			else
			{
				consumeType = UJKConsumeType.GACHA10;
			}
			SetGrayScreen(true);
			// The billing dialog gets m_timerObject; yielding the operator waits until billing
			// finishes.
			BillingOperator billingOp = BillingDialog.CreateBilling(m_mainCanvas, m_mainCanvas, consumeType, m_timerObject);
			yield return billingOp;
			billingOp.Destroy();
			SetGrayScreen(false);
			// The controller turns the billing result into the BillingResult that decides success.
			if (m_GachaControll.ConvertConsumeResult(billingOp.result.result) == BillingResult.Result.OK)
			{
				m_consumeFailed = false;
				(userData.sceneReturn as Dictionary<object, object>).Add("consumeType", consumeType);
				// The save component may be missing, so every call on it is null-conditional.
				UJKCreditSave save = FindObjectOfType<UJKCreditSave>();
				// UJKCreditSave保存部分だけでも本物データ使うための処置
				if (consumeType == UJKConsumeType.GACHA1)
				{
					// A FREE billing type selects the free variant of the save mode.
					if (billingOp.result.billingType == BillingType.FREE)
						save?.SetGachaMode(CreditSaveGachaMode.FREEGACHA1);
					else
						save?.SetGachaMode(CreditSaveGachaMode.GACHA1);
				}
				else if (consumeType == UJKConsumeType.GACHA10)
				{
					if (billingOp.result.billingType == BillingType.FREE)
						save?.SetGachaMode(CreditSaveGachaMode.FREEGACHA10);
					else
						save?.SetGachaMode(CreditSaveGachaMode.GACHA10);
				}
				else
					Debug.LogError(string.Format("not support consumeType : {0}", consumeType));
				save?.SetGameState("ドレスアップガチャ演出");
			}
			else
			{
				m_consumeFailed = true;
			}
			// After billing, the timer object is linked back to this scene's timer and hidden.
			m_timerObject.SetTimerSystem(m_timerSystem);
			m_timerObject.gameObject.SetActive(false);
		}

		/// <summary>
		/// 通信
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoNetwork()
		{
			// Start time for the minimum loading display below.
			float startTime = Time.time;
			m_loadingObject.SetActive(true);

			// ガチャ実行
			{
				GachaScheduleData data = m_gachaSelect.GetGachaScheduleData();
				// GOREN requests NDRAWS; anything else requests SINGLE.
				UJKNET.GachaType.KAISU kaisu = m_gachaKaisu.SelectMenu == GachaKaisu.MENU.GOREN
					? UJKNET.GachaType.KAISU.NDRAWS
					: UJKNET.GachaType.KAISU.SINGLE;
				yield return m_GachaControll.CoDrawGacha(data.gachaID, kaisu, _res => {
					// Any draw result other than OK counts as a network failure.
					m_networkFailed = _res != DrawGachaResult.OK;
				});
				// sceneReturn is replaced with a new dictionary holding gachaID, even when the
				// draw failed.
				userData.sceneReturn = new Dictionary<object, object>();
				(userData.sceneReturn as Dictionary<object, object>).Add("gachaID", data.gachaID);
			}

			// Keeps the loader visible for at least one second, e.g. a draw finishing after 0.3 s
			// waits about 0.7 s more.
			yield return new WaitUntil(() => Time.time - startTime > 1.0f);
			m_loadingObject.SetActive(false);
			if (m_networkFailed) // 回線エラー
			{
				SetGrayScreen(true);
				// Error dialog over the gray screen; it closes on its timeout or when dismissed.
				DialogOperator dialog =
					MessageDialog.CreateDialog(m_mainCanvas, m_timerObject, ERROR_MESSAGE_TIME, "ただいま回線が混雑しています");
				yield return dialog;
				SetGrayScreen(false);
			}
			yield return null;
		}

		/// <summary>
		/// 受け取ったギャチャデータを反映
		/// </summary>
		void ApplyGachaItem()
		{
			// Two passes over the same receipts: the first creates entries for drawn items, the
			// second attaches bonus and exchange receipts to those entries.
			m_gachaResultData = new List<GachaResultData>();
			int baseIdCount = 0;
			// まずは通常スキン、おまけ、追加抽選分をダイアログ表示用に格納
			foreach (UjkXrpcModuleTypes.UserReceiptData receiptData in m_GachaControll.GetGachaResult())
			{
				string gachatype = receiptData.gachatype;
				switch (gachatype)
				{
					// Bonus and exchange receipts are left for the second pass.
					case "OMAKE":
					case "OMAKE5":
					case "OMAKEFULL":
					case "OMAKEFULLED":
					case "EXCHANGE":
						continue;
					case "1":
					case "2":
					case "EXCHANGED":
						GachaResultData resultData = new GachaResultData();
						resultData.baseID = receiptData.baseid;
						m_gachaResultData.Add(resultData);
						baseIdCount++;
						if (receiptData.gachatype == "EXCHANGED")
						{
							resultData.isExchanged = true;
						}
						int before = 0;
						int after = 0;
						// Drawn items go into user data here; their before and after values are
						// discarded.
						GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, receiptData.baseid, ref before, ref after);

						// Exchanged items get no additional item lookup.
						if (receiptData.gachatype == "EXCHANGED")
							continue;

						// Only the first additional item for this base ID is used; with none, the
						// entry keeps no additional item.
						List<AdditionalGachaItemDataParam> temp = MasterDataManager.GetInstance().AdditionalGachaItem.GetAdditionalGachaItemBaseIds(resultData.baseID);
						AdditionalGachaItemDataParam param = temp.FirstOrDefault();
						if (param == null)
							continue;

						// 追加でアイテム付与するものがあればデータ入れ込む
						resultData.additionalyItemBaseId = param.additionalItemBaseID;
						// True only for an item identifier whose category is not Furegashi; the
						// additional item is applied to user data either way.
						resultData.isGetAdditionalyItem = BaseID.IsItemIdentifier(resultData.additionalyItemBaseId) &&
						                                  BaseID.GetCategory(resultData.additionalyItemBaseId) !=
						                                  ItemCategory.Furegashi;
						GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, param.additionalItemBaseID, ref before, ref after);
						continue;
						
					default:
						// Any unlisted gachatype throws, so a new type must be handled in both
						// switches.
						throw new global::System.Exception("対応していないgachatype:" + receiptData.gachatype);
				}
			}

			// 次におまけを付与
			foreach (UjkXrpcModuleTypes.UserReceiptData receiptData in m_GachaControll.GetGachaResult())
			{
				string gachatype = receiptData.gachatype;
				switch (gachatype)
				{
					case "OMAKE":
					case "OMAKE5":
					case "OMAKEFULL":
						// Bonuses attach in receipt order to the first entry without one, e.g. two
						// drawn entries and three bonuses give one bonus each to the first two
						// entries and apply the third without an entry.
						GachaResultData resultData = m_gachaResultData.FirstOrDefault(x =>
							x.baseID != null && x.omakeBaseID == null); // baseIdに一致かつおまけ未決定のものを取ってくる
						if (resultData != null)
						{
							// おまけセット
							resultData.omakeBaseID = receiptData.baseid;
							// Same rule as isGetAdditionalyItem: an item identifier outside
							// Furegashi.
							resultData.isOmakeGet = BaseID.IsItemIdentifier(resultData.omakeBaseID) &&
							                        BaseID.GetCategory(resultData.omakeBaseID) != ItemCategory.Furegashi;

							// ユーザーデータに付与し、リザルト用にも保存
							GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, receiptData.baseid, ref resultData.beforeVal, ref resultData.afterVal);
						}
						else
						{
							// ユーザーデータに付与
							int before = 0;
							int after = 0;
							GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, receiptData.baseid, ref before, ref after);
						}

						continue;
					case "1":
					case "2":
					case "EXCHANGED":
					// OMAKEFULLED is skipped in both passes, so it is never applied here.
					case "OMAKEFULLED":
						continue;
					case "EXCHANGE":
						// Exchanges attach only to entries marked isExchanged that have no
						// exchange yet, in order.
						GachaResultData exchageItem = m_gachaResultData.FirstOrDefault(x =>
							x.baseID != null && x.exchagedBaseID == null && x.isExchanged); // baseIdに一致かつ交換未決定のものを取ってくる
						if (exchageItem != null)
						{
							// 交換セット
							exchageItem.exchagedBaseID = receiptData.baseid;
							// ユーザーデータに付与し、リザルト用にも保存
							GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, receiptData.baseid, ref exchageItem.beforeVal, ref exchageItem.afterVal);
						}
						else
						{
							// ユーザーデータに付与
							int before = 0;
							int after = 0;
							GachaDataApplier.ApplyGachaToUserData(receiptData.gachatype, receiptData.baseid, ref before, ref after);
						}

						continue;
						
					default:
						throw new global::System.Exception();
				}
			}
			
			// Every receipt's ghid is recorded as received once both passes finish.
			XrpcDataManager.Instance.AddReceivedReceipts(m_GachaControll.GetGachaResult().Select(e => e.ghid));
			
		}

		/// <summary>
		/// ガチャ結果を表示
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoGachaResult()
		{
			// GOREN needs at least two entries with a bonus and a single draw needs one, e.g.
			// GOREN with one bonus plays the non-bonus effect.
			bool isOmakeGetting = m_gachaKaisu.SelectMenu == GachaKaisu.MENU.GOREN ? 
				1 < m_gachaResultData.Count(x =>x.isOmakeGet) : 
				0 < m_gachaResultData.Count(x => x.isOmakeGet);
			if (isOmakeGetting)
			{
				GimmickManager.Instance.PlayGimmick(GimmickPattern.GachaOmake);
			}
			else
			{
				GimmickManager.Instance.PlayGimmick(GimmickPattern.GachaNonOmake);
			}
			UJKIO.MoveGimmick((short)1300, (short)739);
			// The shutter close animation depends on the bonus result.
			m_gachaResult.CloseShutter(isOmakeGetting);
			//SE
			if (isOmakeGetting)
			{
				UJKAudio.PlaySfx("SFX_SYS_GACYA4");//ノルマ2回目→おまけモード
			}
			else
			{
				UJKAudio.PlaySfx("SFX_SYS_GACYA2");//そうでないとき
			}

			// シャッターが閉じるまで待機
			yield return new WaitUntil(() => m_gachaResult.IsShutterCloseEnd());
			// The count panel is hidden only once the shutter is fully closed.
			m_gachaKaisu.gameObject.SetActive(false);

			// ガチャの結果の分スプライト読み込み
			if (m_gachaResult.m_GachaItemDicState == GachaResult.ItemDicState.NONE)
			{
				StartCoroutine(m_gachaResult.LoadGachaItemSprites(m_gachaResultData));
			}

			// Shutter wait that can be skipped at once (zero skip delay) and plays no skip sound.
			yield return CoWait(GACHA_SHUTTER_TIME, 0f, false, m_ButtonNext);
			//めくるボタン出すとき
			UJKAudio.PlaySfx("SFX_SYS_GACYA3");//めくる音
			UJKIO.MoveGimmick((short)1300, (short)-739);
			m_gachaResult.OpenShutter();
			yield return new WaitUntil(() => m_gachaResult.IsShutterOpenEnd());

			m_gachaResult.StartMainResult(m_gachaResultData, m_ButtonNext);
			// The detail panel's counts are refreshed only after the main result ends.
			yield return new WaitUntil(() => m_gachaResult.IsMainResultEnd());
			// カケラ数をアップデート
			m_GachaDetail.UpdateKakeraList();

			// でよし演出(ごうちゃんハウスの場合のみ)
			if (m_gachaKaisu.SelectMenu == GachaKaisu.MENU.GOREN)
			{
				// Restarts the timer for the extra GOREN result; CoWait below uses the same length
				// and allows skipping after 0.5 s.
				m_timerSystem.StartTimer(GACHA_GOREN_RESULT_TIME);
				m_timerObject.StopCountSfx();
				m_gachaResult.StartGorenResult(m_gachaResultData);
				yield return CoWait(GACHA_GOREN_RESULT_TIME, 0.5f, true, m_ButtonNext);
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoTerm()
		{
			// Wipes only the main screen but waits for both screens.
			WipeManager.Instance.WipeIn(WipeType.VerticalDivision, WipeManager.ScreenFlag.Main);
			yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Main | WipeManager.ScreenFlag.Sub);
			UJKAudio.StopBgm(BGM_LABEL);
			UJKAudio.UnloadBgm(BGM_LABEL);
			// Exit is called after the BGM is stopped and unloaded.
			Exit();
			yield break;
		}

		/// <summary>
		/// 指定秒数もしくはスキップできるまで待機する
		/// </summary>
		/// <param name="waitTime"></param>
		/// <returns></returns>
		private IEnumerator CoWait(float waitTime, float skipInterval = SKIP_INTERVAL, bool enableSE = true, Button btnNext = null)
		{
			// The clock starts before the skip delay, so the delay counts toward waitTime, e.g.
			// waitTime 10 and skipInterval 0.5 allow a skip from 0.5 s until 10 s.
			bool bSkip = false;
			UnityEngine.Events.UnityAction skipAction = () => bSkip = true;
			float time = Time.time;
			yield return new WaitForSeconds(skipInterval);
			// 待ち時間中にボタンがあれば開始アニメをPlayしてSkip用Listener登録
			if (btnNext != null)
			{
				btnNext.transform.parent.GetComponent<Animator>().SetBool("play", true);
				btnNext.interactable = true;
				btnNext.onClick.AddListener(skipAction);
			}
			bSkip = false;
			// The Decide output stays on only while skipping is possible.
			UJKIO.SetBoolean(BooleanOutputType.Decide, true);
			while (Time.time - time < waitTime)
			{
				// 決定ボタンが押されている場合はスキップ待ち
				if (bSkip || UJKIO.IsDecideTrigger())
				{
					if (enableSE)
					{
						UJKAudio.PlaySfx(SKIP_SE_LABEL);
					}
					break;
				}
				yield return null;
			}
			UJKIO.SetBoolean(BooleanOutputType.Decide, false);
			if (btnNext != null)
			{
				btnNext.transform.parent.GetComponent<Animator>().SetBool("play", false);
				// Each call adds a new closure, so it must be removed to keep listeners from
				// piling up on the shared button.
				btnNext.onClick.RemoveListener(skipAction);
			}
			
		}

		/// <summary>
		/// 灰色のスクリーンのオンオフ
		/// </summary>
		/// <param name="enable"></param>
		private void SetGrayScreen(bool enable)
		{
			if (enable)
			{
				m_grayScreenAnimator.SetTrigger("in");
			}
			else
			{
				m_grayScreenAnimator.SetTrigger("out");
			}
		}

		// カケラ詳細ボタンダウン
		void OnKakeraShosai()
		{
			// Opens the detail panel with an empty completion callback.
			m_GachaDetail.Open(() => { });
		}

		///     ==================================================================================   
		//!   @brief   リセットタイマー
		///     ==================================================================================
		void resetTimer(int coinCount)
		{
			m_timerSystem?.ResetTimer();
		}
		///     ==================================================================================   
		//!   @brief   リセットタイマー
		///     ==================================================================================
		void resetTimer(CreditManager.SlotIndex index, int coinCount)
		{
			m_timerSystem?.ResetTimer();
		}
		///     ==================================================================================   
		//!   @brief   AddCreditCallback追加
		///     ==================================================================================
		void AddCreditCallback()
		{
			// The flag blocks double subscription; it is set even when no CreditManager exists,
			// and in that case RemoveCreditCallback simply clears it.
			if (!m_AddCreditCallback)
			{
				if (SingletonBehaviour<CreditManager>.Instance != null)
				{
					CreditManager credit = SingletonBehaviour<CreditManager>.Instance;
					credit.AddCoinCallback += resetTimer;
					credit.AddServiceCallback += resetTimer;
				}
				m_AddCreditCallback = true;
			}
		}
		///     ==================================================================================   
		//!   @brief   AddCreditCallback削除
		///     ==================================================================================   
		void RemoveCreditCallback()
		{
			if (m_AddCreditCallback)
			{
				if (SingletonBehaviour<CreditManager>.Instance != null)
				{
					CreditManager credit = SingletonBehaviour<CreditManager>.Instance;
					credit.AddCoinCallback -= resetTimer;
					credit.AddServiceCallback -= resetTimer;
				}
				m_AddCreditCallback = false;
			}
		}

		bool m_AddCreditCallback;
		/// <summary>
		/// Set once in Start and used by every phase for schedules, the draw, results and the
		/// billing result.
		/// </summary>
		private IGachaControll m_GachaControll;
	}
}
