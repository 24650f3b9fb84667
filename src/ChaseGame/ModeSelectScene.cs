/*
 * Runs the mode-select screen as one coroutine chain started from Start. CoInit derives which
 * modes are selectable, fills the asset pools and hands them to the views, and then the screen
 * wipes in. On a first visit (empty history) a series of popups follows: information, login bonus,
 * presents, birthday rewards, events, league reset, tutorial prompt and missions. Then the mode
 * menu runs, optionally followed by a battle-type or practice-settings submenu. The choice ends in
 * m_selectedMode, which CoTerm returns through userData.sceneReturn before Exit. Every step shares
 * one TimerSystem that it restarts and pauses, and switches GAME_OPERATABLE on around each input
 * wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using TestModeSkeleton;
using TestModeSkeleton.Enums;
using static TestModeSkeleton.CabinetDef;
using ChaseGame.System;
using ChaseGame.Timer;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// Scene on the scene stack: its argument arrives in userData.sceneArg, and the chosen
	/// ModeSelectOption leaves through userData.sceneReturn.
	/// </summary>
	public class ModeSelectScene : SceneStackBase
	{
		private const string BGM_LABEL = "BGM_MENU1";
		private const string SKIP_SE_LABEL = "SFX_SYS_INPUT1";
		private const float SKIP_INTERVAL = 0.5f;
		/// <summary>
		/// Countdown in seconds for the information popup, used only when CoInformation is asked to
		/// control the timer.
		/// </summary>
		private const float INFORMATION_TIME = 15f;
		/// <summary>
		/// Countdown lengths for the tutorial prompt, mode menu, battle-type menu and practice
		/// settings; the matching coroutines start the timer with the same values (10, 30, 10 and
		/// 20 seconds).
		/// </summary>
		private const float TUTORIALSEL_TIME = 10f;
		private const float MODESELECT_TIME = 30f;
		private const float TEAMSEL_TIME = 10f;
		private const float PRACTICE_SETTING_TIME = 20f;
		/// <summary>
		/// Ten seconds, the same limit that the kakera and item popups pass to WaitWithCondition.
		/// </summary>
		private const float acquiredKakeraDuration = 10f;
		private const float acquiredItemDuration = 10f;

		[SerializeField]
		private EventManager EventManager;

		/// <summary>
		/// Upper limit on the character-acquired hold in CoLoginBonus; the skip trigger,
		/// IsCloseTime or a decide press can end it sooner.
		/// </summary>
		[Space, SerializeField, Header("キャラ獲得時の音声再生終了後の表示時間 [sec]")]
		private float m_acquiredCharacterDuration = 50f;

		/// <summary>
		/// Limit on the first login bonus wait, before the stamp is pressed; a close-button or
		/// decide press cuts it short.
		/// </summary>
		[SerializeField, Header("ログボ表示からスタンプが押されるまでの待機時間[sec]")]
		private float m_loginBonusFirstInterval = 10f;

		/// <summary>
		/// Limit on the wait after the stamp has been pressed and the item granted.
		/// </summary>
		[SerializeField, Header("スタンプが押された後の待機時間[sec]")]
		private float m_loginBonusSecondInterval = 20f;

		/// <summary>
		/// Limit on the wait after the next slot is highlighted; it only runs when the stamped slot
		/// isn't the sheet's last.
		/// </summary>
		[SerializeField, Header("獲得演出終了後の待機時間[sec]")]
		private float m_loginBonusThirdnterval = 20f;

		/// <summary>
		/// Countdown that CoOpenMission gives the auto-opened mission window before closing it.
		/// </summary>
		[SerializeField, Header("ミッション画面の待機時間[sec]")]
		private float m_missionThirdnterval = 15f;

		/// <summary>
		/// Sub-screens driven by the coroutines below; CoMain reads their SelectMenu after each one
		/// returns to choose the next step.
		/// </summary>
		[SerializeField]
		private ModeSelTutorialSel m_tutorialSel;

		[SerializeField]
		private ModeSel m_modeSel;

		[SerializeField]
		private ModeSelBattleSelect m_battleSel;

		[SerializeField]
		private ModeSelPracticeSetting m_practiceSetting;

		/// <summary>
		/// Touch-button sources polled each frame alongside the hardware inputs from UJKIO.
		/// </summary>
		[Space, SerializeField]
		private ModeSelectTrigger m_modeSelectTrigger;

		[SerializeField]
		private ModeSelectInformationTrigger m_modeSelectInformationTrigger;

		[SerializeField]
		private ModeSelectTutorialTrigger m_modeSelectTutorialTrigger;

		[SerializeField]
		private ModeSelectBattleSelectTrigger m_modeSelectBattleSelectTrigger;

		[SerializeField]
		private LoginBonusSheetView m_loginBonusSheet;

		[SerializeField]
		private ButtonTrigger m_closeButton;

		[SerializeField]
		private GetKakera m_getKakeraPopup;

		[SerializeField]
		private GetCharacter m_getCharacterPopup;

		[SerializeField]
		private ItemAcquisitionPopup m_getItemPopup;

		[SerializeField]
		private InformationPopup m_informationPopup;

		[SerializeField]
		private BirthdayUI m_BirthdayUI;

		[SerializeField]
		private LeagueView m_LeagueView;

		[SerializeField]
		private Animator m_PracticeAppeal;

		/// <summary>
		/// Skip buttons for the acquisition popups; each is optional and checked with a Unity null
		/// test before use.
		/// </summary>
		[Space, SerializeField]
		private ButtonTrigger m_skipKakeraPopupTrigger;

		[SerializeField]
		private ButtonTrigger m_skipCharacterPopupTrigger;

		[SerializeField]
		private ButtonTrigger m_skipItemPopupTrigger;

		[SerializeField]
		private ButtonTrigger m_loginBonusTrigger;

		[Space, SerializeField]
		private PlayScoreRankingView m_rankingListView;

		[Space, SerializeField]
		private MissionWindow m_missionWindow;

		/// <summary>
		/// Created with the scene, filled in CoInit (and reloaded by the present and title flows),
		/// shared by reference with the views, and disposed in OnDestroy.
		/// </summary>
		private readonly ItemIconPool m_itemIconPool = new ItemIconPool();

		private readonly CharacterImageDatasetPool m_characterImagePool = new CharacterImageDatasetPool();

		private readonly InformationAssetPool m_informationPool = new InformationAssetPool();

		private readonly CharacterIconPool m_characterIconPool = new CharacterIconPool();

		/// <summary>
		/// Looked up by hierarchy path in CoInit rather than serialized.
		/// </summary>
		private RectTransform m_mainCanvas;

		private RectTransform m_subCanvas;

		private TimerSystem m_timerSystem;

		private TimerObject m_timerObject;

		private GameObject m_loadingObject;

		/// <summary>
		/// Set by CoModeSelect, CoBattleSelect or the tutorial branch of CoMain; CoTerm picks its
		/// wipe from it and returns it as the scene result.
		/// </summary>
		private ModeSelectOption m_selectedMode;

		/// <summary>
		/// Selectability flags computed once in CoInit from history, the private-match option and
		/// the disables bitmask, then pushed into the mode menu.
		/// </summary>
		private bool m_isSelectableTutorial;

		private bool m_isSelectableShop;

		private bool m_isSelectableLocalMatching;

		private bool m_isSelectableSakasamaTower;

		private bool m_isSelectablePractice;

		/// <summary>
		/// True when the incoming history is empty; it gates the whole first-visit popup chain in
		/// CoMain.
		/// </summary>
		private bool m_isFirstAccess;

		/// <summary>
		/// Read from the scene parameter; it suppresses the auto-opened missions and, on a later
		/// visit, replays only the two events.
		/// </summary>
		private bool m_isFirstAccessAfterContinue;

		private int m_playBattleCount;

		/// <summary>
		/// Snapshots taken as lists in CoInit, so the popups work on fixed data for the whole
		/// scene.
		/// </summary>
		private List<LoginBonusSheet> m_currentLoginBonusSheets;

		private List<UserReceiptData> m_currentLoginBonusReceipts;

		private List<UserReceiptData> m_currentPresentReceipts;

		private List<SystemInformationData> m_currentInformations;

		private List<ShogoParam> m_receivedTitles;

		/// <summary>
		/// Null when the scene argument isn't an IModeSelectParameter; CoInit's history and count
		/// reads and CoGetShogoinModeSelect fall back to defaults in that case.
		/// </summary>
		private IModeSelectParameter m_Parameter;

		/// <summary>
		/// Static, so other code can read it without a scene instance; CoBattleSelect sets it to
		/// follow the highlighted battle type.
		/// </summary>
		public static bool isLocalMatch;

		private void Start()
		{
			m_Parameter = (base.userData.sceneArg as IModeSelectParameter);
			// Cleared before the flow starts, so a value left by an earlier scene instance doesn't
			// carry over.
			isLocalMatch = false;
			StartCoroutine(CoMain());
		}

		/// <summary>
		/// Fixed order of the screen; each step finishes before the next begins, so the popups
		/// never overlap and the timer has only one owner at a time.
		/// </summary>
		private IEnumerator CoMain()
		{
			yield return StartCoroutine(CoInit());
			yield return StartCoroutine(CoFadeIn());
			if (m_isFirstAccess)
			{
				// In private-match mode the information popup and the login bonus are skipped, but
				// presents and the later steps still run.
				if (CabinetManager.Game.unSaveData.PrivateMatch != GameOptionsDef.PrivateMatch.ON)
				{
					yield return StartCoroutine(CoInformation(checkVersion: true, timerControl: true));
					yield return StartCoroutine(CoLoginBonus());
				}
				yield return StartCoroutine(CoPresentFlow());
				// Yielding the IEnumerator directly makes Unity run it as a nested coroutine and
				// wait for it, the same as StartCoroutine.
				yield return CoBirthday();
				yield return CoQMAVerUpEvent();
				yield return CoTALBETOR2023Event();
				yield return CoLeagueOpen();
				// The tutorial prompt appears only on the user's first play, and only while the
				// tutorial is still selectable.
				if (XrpcDataManager.Instance.UserPlay.IsFirstPlay && m_isSelectableTutorial)
				{
					yield return StartCoroutine(CoTutorialSelect());
				}
				if (!m_isFirstAccessAfterContinue)
				{
					yield return CoOpenMission();
				}
			}
			else if (m_isFirstAccessAfterContinue)
			{
				// A later visit that is the first after a continue replays only the two event
				// coroutines.
				yield return CoQMAVerUpEvent();
				yield return CoTALBETOR2023Event();
			}
			// Title popups run on every visit, before the menu opens.
			yield return CoGetShogoinModeSelect();
			// The mode menu runs unless the tutorial prompt was accepted; NoSelect is the value
			// CoTutorialSelect opens with, so a prompt that timed out also reaches the menu.
			if (m_tutorialSel.SelectMenu == ModeSelTutorialSel.Option.Cancel || m_tutorialSel.SelectMenu == ModeSelTutorialSel.Option.NoSelect)
			{
				yield return StartCoroutine(CoModeSelect());
				// National versus goes through the battle-type submenu, which may still switch the
				// result to Local; practice goes through its settings panel.
				if (m_modeSel.SelectMenu == GameConstants.Mode.VERSUS_ZENKOKU)
				{
					yield return StartCoroutine(CoBattleSelect());
				}
				else if (m_modeSel.SelectMenu == GameConstants.Mode.PRACTICE)
				{
					yield return StartCoroutine(CoPracticeSettings());
				}
			}
			else if (m_tutorialSel.SelectMenu == ModeSelTutorialSel.Option.Accept)
			{
				// An accepted tutorial prompt skips the mode menu entirely.
				m_selectedMode = ModeSelectOption.Tutorial;
			}
			yield return StartCoroutine(CoTerm());
		}

		private IEnumerator CoInit()
		{
			// With no parameter, the history is empty. Example: history [Shop] greys out the shop,
			// leaves the tutorial selectable and makes m_isFirstAccess false.
			IEnumerable<ModeSelectOption> enumerable = m_Parameter?.History ?? Enumerable.Empty<ModeSelectOption>();
			IEnumerable<ModeSelectOption> history = enumerable;
			m_playBattleCount = (m_Parameter?.PlayBattleCount ?? 0);
			m_isSelectableShop = !history.Contains(ModeSelectOption.Shop);
			m_isSelectableTutorial = !history.Contains(ModeSelectOption.Tutorial);
			// The private-match option turns off local matching, the tower and practice, before
			// the bitmask is applied.
			m_isSelectableLocalMatching = (CabinetManager.Game.unSaveData.PrivateMatch != GameOptionsDef.PrivateMatch.ON);
			m_isSelectableSakasamaTower = (CabinetManager.Game.unSaveData.PrivateMatch != GameOptionsDef.PrivateMatch.ON);
			m_isSelectablePractice = (CabinetManager.Game.unSaveData.PrivateMatch != GameOptionsDef.PrivateMatch.ON);
			m_isFirstAccess = !history.Any();
			m_isFirstAccessAfterContinue = (m_Parameter?.IsFirstAccessAfterContinue ?? false);
			// Each disables bit can only clear a flag: 1 local matching, 4 tutorial, 8 shop, 0x10
			// tower, 0x20 practice. Example: disables = 12 (8|4) greys out shop and tutorial and
			// leaves the rest as history and the option set them.
			int disables = SystemDataManager.Instance.ModeSelectConfig.disables;
			if ((disables & 1) != 0)
			{
				m_isSelectableLocalMatching = false;
			}
			if ((disables & 4) != 0)
			{
				m_isSelectableTutorial = false;
			}
			if ((disables & 8) != 0)
			{
				m_isSelectableShop = false;
			}
			if ((disables & 0x10) != 0)
			{
				m_isSelectableSakasamaTower = false;
			}
			if ((disables & 0x20) != 0)
			{
				m_isSelectablePractice = false;
			}
			yield return null;
			UJKAudio.PlayMenuBgm("BGM_MENU1", null);
			GimmickManager.Instance.PlayGimmick(GimmickPattern.INIT_MODE_SELECT, null);
			// These children are found by name, so renaming them in the prefab breaks the lookups
			// that follow.
			m_mainCanvas = (base.transform.Find("Canvases/CanvasMain") as RectTransform);
			m_subCanvas = (base.transform.Find("Canvases/CanvasSub") as RectTransform);
			m_timerSystem = m_mainCanvas.Find("TimerSystem").GetComponent<TimerSystem>();
			m_timerObject = m_mainCanvas.Find("timer_ui").GetComponent<TimerObject>();
			m_loadingObject = m_mainCanvas.Find("loading").gameObject;
			m_loadingObject.SetActive(false);
			// The bool cast is Unity's object test, which is false for both an unassigned and a
			// destroyed component.
			if ((bool)m_modeSel)
			{
				m_modeSel.SetElementStatus(GameConstants.Mode.CUSTOMIZE, m_isSelectableShop);
				m_modeSel.SetElementStatus(GameConstants.Mode.TUTORIAL, m_isSelectableTutorial);
				m_modeSel.SetElementStatus(GameConstants.Mode.VERSUS_LOCAL, m_isSelectableLocalMatching);
				m_modeSel.SetElementStatus(GameConstants.Mode.SHOGOIN_RAID, m_isSelectableSakasamaTower);
				m_modeSel.SetElementStatus(GameConstants.Mode.PRACTICE, m_isSelectablePractice);
				// The rank badge shows only for a card-entry session that has an open ranking.
				m_modeSel.IsVisibleRank = (UJKPlaySession.Instance.isCardEntry && SystemDataManager.Instance.OpenRanking != null);
				m_modeSel.SelfRank = XrpcDataManager.Instance.RankingData.NowRank;
			}
			(int, string, bool) selectPracticeModeParameter = XrpcDataManager.Instance.UserCustomize.SelectPracticeModeParameter;
			int cpuLevel = selectPracticeModeParameter.Item1;
			string stageName = selectPracticeModeParameter.Item2;
			bool isFirstOniTurn = selectPracticeModeParameter.Item3;
			yield return m_practiceSetting.Load(cpuLevel, stageName, isFirstOniTurn);
			m_currentLoginBonusSheets = SystemDataManager.Instance.LoginBonusSheets.ToList();
			m_currentLoginBonusReceipts = XrpcDataManager.Instance.LoginBonusReceipts.ToList();
			m_currentPresentReceipts = m_Parameter.PresentReceipts.ToList();
			m_currentInformations = SystemDataManager.Instance.Informations.ToList();
			// Falls back to an empty list so CoPresentFlow can iterate without a null check.
			m_receivedTitles = (ShogoDataManager.Instance.UpdateAchieveShogoInModeSelect() ?? new List<ShogoParam>());
			if ((bool)m_modeSelectTrigger)
			{
				// The information button is enabled only when there is at least one information
				// entry.
				m_modeSelectTrigger.IsInteractableInformation = (m_currentInformations.Count > 0);
			}
			// Flattens every content item of every sheet, so all icons are loaded before any sheet
			// opens.
			IEnumerable<string> identifiers = from e in m_currentLoginBonusSheets
											  from a in e.Contents
											  select a.Item;
			yield return m_itemIconPool.Reload(identifiers);
			if ((bool)m_loginBonusSheet)
			{
				m_loginBonusSheet.ItemIconPool = m_itemIconPool;
			}
			if ((bool)m_getItemPopup)
			{
				m_getItemPopup.ItemIconPool = m_itemIconPool;
			}
			// Collects the left and right character poses of every sheet; a null pose gives a null
			// identifier in the reload list.
			IEnumerable<CharacterPose> source = from e in m_currentLoginBonusSheets
												from i in (e.LeftCharacter, e.RigntCharcter).Generate()
												select i;
			yield return m_characterImagePool.Reload(from e in source
													 select e?.Identifier);
			if ((bool)m_loginBonusSheet)
			{
				m_loginBonusSheet.CharacterPool = m_characterImagePool;
			}
			// Only banners for which the pool records an id in m_EnableInfoid are shown later by
			// CoInformation.
			yield return m_informationPool.Reload(m_currentInformations, InformationAssetPool.TextureType.Big);
			if ((bool)m_informationPopup)
			{
				m_informationPopup.BannerPool = m_informationPool;
			}
			// Without an open ranking the icon pool isn't reloaded, and the list view receives
			// null contents.
			PlayScoreRanking openRanking = RankingDataManager.Instance.OpenRanking;
			if (openRanking != null)
			{
				yield return m_characterIconPool.Reload(from e in openRanking.Ranking
														select e.Character);
			}
			if ((bool)m_rankingListView)
			{
				m_rankingListView.CharacterPool = m_characterIconPool;
				m_rankingListView.Contents = openRanking?.Ranking;
			}
			// The following counts are written to the log only; they don't change the flow.
			if (m_currentLoginBonusSheets.Count <= 0)
			{
				Debug.LogWarning("[ModeSelect] There is no login bonus sheet.");
			}
			else
			{
				Debug.Log($"[ModeSelect] Login Bonus Sheet : {m_currentLoginBonusSheets.Count}");
			}
			if (m_currentLoginBonusReceipts.Count <= 0)
			{
				Debug.LogWarning("[ModeSelect] There is no login bonus receipt.");
			}
			else
			{
				Debug.Log($"[ModeSelect] Login Bonus Receipt : {m_currentLoginBonusReceipts.Count}");
			}
			int receiptCount = XrpcDataManager.Instance.RequestedReceipts.Count();
			if (receiptCount <= 0)
			{
				Debug.LogWarning("[ModeSelect] There is no receipt.");
			}
			else
			{
				Debug.Log($"[ModeSelect] Receipt : {receiptCount}");
			}
			yield return m_missionWindow.SetupWindow();
			// Primes the timer with 30 seconds and pauses it at once; each later step restarts it
			// with its own length.
			m_timerSystem.StartTimer(30f);
			m_timerSystem.PauseTimer();
		}

		private IEnumerator CoFadeIn()
		{
			// Removes the cover wipe on both screens and waits for it to finish before any popup
			// starts.
			WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.ALL);
			yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
		}

		/// <summary>
		/// checkVersion is true for the automatic first-visit showing, which is skipped once
		/// everything has been read; the menu button passes false to always show. timerControl lets
		/// the popup run its own countdown.
		/// </summary>
		private IEnumerator CoInformation(bool checkVersion, bool timerControl)
		{
			if (m_currentInformations.Count <= 0)
			{
				yield break;
			}
			// The newest start_date serves as the read marker. Example: entries dated 100 and 200
			// with 150 read are shown; with 200 read, the automatic showing is skipped.
			long latestVersion = m_currentInformations.Max((SystemInformationData e) => e.start_date);
			long readVersion = XrpcDataManager.Instance.UserCustomize.ReadLatestInformationVersion;
			if (checkVersion && readVersion >= latestVersion)
			{
				yield break;
			}
			if (m_informationPopup == null)
			{
				yield break;
			}
			// Deferred query, enumerated again by each later ToList and Count; only entries whose
			// banner the pool enabled are listed.
			IEnumerable<SystemInformationData> informationShowData = from i in m_currentInformations
																	 where m_informationPool.m_EnableInfoid.Contains(i.information_id)
																	 select i;
			m_informationPopup.Rebuild(informationShowData.ToList());
			// With one page, both the arrow and the next buttons are hidden.
			bool isSoloInfo = informationShowData.ToList().Count() == 1;
			if (isSoloInfo)
			{
				m_modeSelectInformationTrigger.NotActiveYajiButton();
				m_modeSelectInformationTrigger.NotActiveNextButton();
			}
			// The first page is already on screen, hence the count of 1. When more than one unread
			// page exists, arrows hide and Next steps through them. Example: 3 new pages need two
			// presses, counting 1→2→3.
			int newInfoCount = informationShowData.Where((SystemInformationData i) => i.start_date > readVersion).Count();
			int pushNextBtnCount = 1;
			if (pushNextBtnCount < newInfoCount && checkVersion)
			{
				m_modeSelectInformationTrigger.NotActiveYajiButton();
			}
			else
			{
				m_modeSelectInformationTrigger.NotActiveNextButton();
			}
			m_informationPopup.Open();
			yield return new WaitUntil(() => m_informationPopup.IsAppeared);
			if (timerControl)
			{
				m_timerSystem.StartTimer(INFORMATION_TIME);
			}
			// Input is enabled only after the popup has fully appeared.
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
			if (pushNextBtnCount < newInfoCount && checkVersion)
			{
				// The forced paging ends when the timer finishes or every new page has been seen,
				// and then the arrows come back.
				yield return new WaitWhile(delegate
				{
					if (m_timerSystem.IsFinish || pushNextBtnCount >= newInfoCount)
					{
						return false;
					}
					if (m_modeSelectInformationTrigger.IsTriggerNext || UJKIO.IsDecideTrigger())
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT2");
						m_informationPopup.Next();
						pushNextBtnCount++;
					}
					return true;
				});
				m_modeSelectInformationTrigger.ActiveYajiButton();
			}
			m_modeSelectInformationTrigger.NotActiveNextButton();
			// Free browsing ends on timeout, decide or the close button. With timerControl false,
			// the mode menu's running countdown still applies, so the popup closes when that
			// countdown expires.
			yield return new WaitWhile(delegate
			{
				if (m_timerSystem.IsFinish || UJKIO.IsDecideTrigger())
				{
					return false;
				}
				if (m_modeSelectInformationTrigger.IsTriggerClose)
				{
					UJKAudio.PlaySfx("SFX_SYS_INPUT2");
					return false;
				}
				if (!isSoloInfo)
				{
					if (UJKIO.IsTrigger(BooleanInputType.MENU_RIGHT) || m_modeSelectInformationTrigger.IsTriggerRight)
					{
						m_informationPopup.Next();
						UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
					}
					else if (UJKIO.IsTrigger(BooleanInputType.MENU_LEFT) || m_modeSelectInformationTrigger.IsTriggerLeft)
					{
						m_informationPopup.Forward();
						UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
					}
				}
				return true;
			});
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
			// Marks the newest version as read however the popup was closed, so the next automatic
			// showing is skipped.
			XrpcDataManager.Instance.UserCustomize.ReadLatestInformationVersion = latestVersion;
			if (timerControl)
			{
				m_timerSystem.PauseTimer();
			}
			m_informationPopup.Close();
			yield return new WaitUntil(() => m_informationPopup.IsDisappeared);
		}

		private IEnumerator CoLoginBonus()
		{
			// Pairs each sheet with the first receipt that yields a content index; that index is
			// the slot to stamp. A sheet with no match gets a null receipt from FirstOrDefault,
			// and the Where drops it.
			List<(int sheetIndex, UserReceiptData receipt, LoginBonusSheet loginBonusSheet)> acquirableBonuses = m_currentLoginBonusSheets.Select(delegate (LoginBonusSheet sheet)
			{
				(int? sheetIndex, UserReceiptData receipt) tuple = (from receipt in m_currentLoginBonusReceipts
																	select (num: (int?)sheet.Contents.FindFirstIndex((LoginBonus e) => e.Identifier == receipt.gachaid), receipt)).Where<(int? num, UserReceiptData receipt)>(((int? num, UserReceiptData receipt) e) => e.num.HasValue).FirstOrDefault();
				return (sheetIndex: tuple.sheetIndex ?? (-1), receipt: tuple.receipt, loginBonusSheet: sheet);
			}).Where((b) => b.loginBonusSheet != null && b.receipt != null)
				.ToList();
			foreach ((int sheetIndex, UserReceiptData receipt, LoginBonusSheet loginBonusSheet) acquirableBonus in acquirableBonuses)
			{
				// A kakera reward becomes a title item when its character is already unlocked or
				// its fragments already meet needKakeraNum. Example: need 10 and hold 10, it is
				// replaced; hold 9, it is kept; unknown character data, it is kept.
				LoginBonusSheet replacedSheet = new LoginBonusSheet(acquirableBonus.loginBonusSheet.Identifier, acquirableBonus.loginBonusSheet.Title, acquirableBonus.loginBonusSheet.Contents.Select(delegate (LoginBonus i)
				{
					if (!BaseID.IsKakera(i.Item))
					{
						return i;
					}
					int itemIdNo = BaseID.GetItemIdNo(i.Item);
					CharaDataParam charaData = MasterDataManager.GetInstance().CharaData.GetCharaData(itemIdNo);
					if (charaData == null)
					{
						return i;
					}
					CharaCustomizeData charaCustomize = XrpcDataManager.Instance.CharaCustomize;
					if (charaCustomize.GetUnlock(itemIdNo))
					{
						return new LoginBonus(i.Identifier, BaseID.GetIdentifier(GameConstants.Gear.TITLE), 1);
					}
					int charaFragment = charaCustomize.GetCharaFragment(itemIdNo);
					int needKakeraNum = charaData.needKakeraNum;
					if (charaFragment < needKakeraNum)
					{
						return i;
					}
					return new LoginBonus(i.Identifier, BaseID.GetIdentifier(GameConstants.Gear.TITLE), 1);
				}), acquirableBonus.loginBonusSheet.BeginDate, acquirableBonus.loginBonusSheet.EndDate, acquirableBonus.loginBonusSheet.LeftCharacter, acquirableBonus.loginBonusSheet.RigntCharcter);
				m_loginBonusSheet.Rebuild(replacedSheet, acquirableBonus.sheetIndex);
				m_loginBonusSheet.Open();
				yield return new WaitUntil(() => m_loginBonusSheet.IsAppeared);
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
				// First wait: until the interval ends, the close button is pressed or decide is
				// pressed, whichever comes first.
				yield return new WaitWithCondition(m_loginBonusFirstInterval, delegate
				{
					if ((bool)m_closeButton && m_closeButton.IsTriggered)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						return true;
					}
					return UJKIO.IsDecideTrigger();
				});
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				// The view for the slot being stamped, found by the same index that Rebuild
				// received.
				LoginBonusRewardView targetView = m_loginBonusSheet.RewardViews.ElementAtOrDefault(acquirableBonus.sheetIndex);
				yield return targetView.PressStamp();
				yield return new WaitUntil(() => targetView.IsMarked);
				targetView.IsMarked = true;
				// Taken from the replaced sheet, so a converted kakera grants the title item; the
				// quantity comes from the receipt.
				LoginBonus content = replacedSheet.Contents.ElementAtOrDefault(acquirableBonus.sheetIndex);
				Debug.Log($"[Mode Select] received login bonus {acquirableBonus.receipt.gachaid}(item: {acquirableBonus.receipt.baseid}, count: {acquirableBonus.receipt.quantity})");
				// The receipt is recorded as received only when Add reports success.
				if (XrpcDataManager.Instance.Add(content.Item, acquirableBonus.receipt.quantity))
				{
					Debug.Log("[Mode Select] register received receipt " + acquirableBonus.receipt.gachaid);
					XrpcDataManager.Instance.AddReceivedReceipt(acquirableBonus.receipt.ghid);
				}
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
				yield return new WaitWithCondition(m_loginBonusSecondInterval, delegate
				{
					if (UJKIO.IsDecideTrigger())
					{
						return true;
					}
					if ((bool)m_closeButton && m_closeButton.IsTriggered)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						return true;
					}
					return false;
				});
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				// The kakera count is read after Add, so it includes this grant. Example: need 10,
				// held 8, receipt of 2, so possessionCount is 10 and the character popup follows.
				if (BaseID.IsKakera(content.Item))
				{
					int characterIdentifier = BaseID.GetItemIdNo(content.Item);
					CharaDataParam charaData = MasterDataManager.GetInstance().CharaData.GetCharaData(characterIdentifier);
					if (charaData != null)
					{
						CharaCustomizeData charaCustomize = XrpcDataManager.Instance.CharaCustomize;
						int possessionCount = charaCustomize.GetCharaFragment(characterIdentifier);
						int requiredCount = charaData.needKakeraNum;
						if ((bool)m_getKakeraPopup)
						{
							m_getKakeraPopup.Open(characterIdentifier, possessionCount, requiredCount);
							yield return new WaitUntil(() => m_getKakeraPopup.IsAppeared);
							UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
							yield return new WaitWithCondition(10f, delegate
							{
								if ((bool)m_skipKakeraPopupTrigger && m_skipKakeraPopupTrigger.IsTriggered)
								{
									UJKAudio.PlaySfx("SFX_SYS_INPUT1");
									return true;
								}
								return UJKIO.IsDecideTrigger();
							});
							UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
							m_getKakeraPopup.Close();
							yield return new WaitUntil(() => m_getKakeraPopup.IsDisappeared);
						}
						if (possessionCount >= requiredCount && (bool)m_getCharacterPopup)
						{
							m_getCharacterPopup.Open(characterIdentifier);
							// IsSkipped tells whether the opening was skipped; in that case the
							// hold below is skipped too.
							yield return new WaitWhile(() => m_getCharacterPopup.IsOpening);
							if (!m_getCharacterPopup.IsSkipped)
							{
								UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
								// IsCloseTime ends the hold only when the skip trigger is
								// assigned; otherwise only decide or the time limit ends it.
								yield return new WaitWithCondition(m_acquiredCharacterDuration, delegate
								{
									if ((bool)m_skipCharacterPopupTrigger)
									{
										if (m_skipCharacterPopupTrigger.IsTriggered)
										{
											UJKAudio.PlaySfx("SFX_SYS_INPUT1");
											return true;
										}
										if (m_getCharacterPopup.IsCloseTime)
										{
											return true;
										}
									}
									return UJKIO.IsDecideTrigger();
								});
								UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
							}
							m_getCharacterPopup.Close();
							// A fixed 0.8 s pause after Close, instead of waiting for the popup to
							// disappear.
							yield return new WaitForSeconds(0.8f);
						}
					}
				}
				else if ((bool)m_getItemPopup)
				{
					// Items other than kakera show the generic popup with the receipt's quantity
					// and note.
					m_getItemPopup.Rebuild(content.Item, acquirableBonus.receipt.quantity, acquirableBonus.receipt.note);
					m_getItemPopup.Open();
					yield return new WaitUntil(() => m_getItemPopup.IsAppeared);
					UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
					yield return new WaitWithCondition(10f, delegate
					{
						if ((bool)m_skipItemPopupTrigger && m_skipItemPopupTrigger.IsTriggered)
						{
							UJKAudio.PlaySfx("SFX_SYS_INPUT1");
							return true;
						}
						return UJKIO.IsDecideTrigger();
					});
					UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
					m_getItemPopup.Close();
					yield return new WaitUntil(() => m_getItemPopup.IsDisappeared);
				}
				// Every slot except the last highlights the next slot and waits again. Example:
				// with 7 contents, slot 6 is the last and goes straight to closing.
				if (acquirableBonus.sheetIndex < acquirableBonus.loginBonusSheet.Contents.Count() - 1)
				{
					LoginBonusRewardView nextTargetView = m_loginBonusSheet.RewardViews.ElementAtOrDefault(acquirableBonus.sheetIndex + 1);
					if ((bool)nextTargetView)
					{
						nextTargetView.SuggestNext();
					}
					UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
					yield return new WaitWithCondition(m_loginBonusThirdnterval, delegate
					{
						if ((bool)m_closeButton && m_closeButton.IsTriggered)
						{
							UJKAudio.PlaySfx("SFX_SYS_INPUT1");
							return true;
						}
						if ((bool)m_loginBonusTrigger && m_loginBonusTrigger.IsTriggered)
						{
							UJKAudio.PlaySfx("SFX_SYS_INPUT1");
							return true;
						}
						return UJKIO.IsDecideTrigger();
					});
					UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				}
				// Each acquirable sheet opens and closes in turn, so several sheets are shown one
				// after another.
				m_loginBonusSheet.Close();
				yield return new WaitUntil(() => m_loginBonusSheet.IsDisappeared);
			}
		}

		private IEnumerator CoPresentFlow()
		{
			if (m_currentPresentReceipts == null)
			{
				yield break;
			}
			// League titles are left out here; CoLeagueOpen grants them.
			IEnumerable<UserReceiptData> presentList = from _item in m_currentPresentReceipts
													   where BaseID.GetCategory(_item.baseid) != ItemCategory.LEAGUE_TITLE
													   select _item;
			yield return m_itemIconPool.Reload(from _item in presentList
											   select _item.baseid);
			foreach (UserReceiptData item in presentList)
			{
				// Granting and recording happen even when the popup is missing; the continue skips
				// only the display.
				if (XrpcDataManager.Instance.Add(item.baseid, item.quantity))
				{
					XrpcDataManager.Instance.AddReceivedReceipt(item.ghid);
				}
				if (!m_getItemPopup)
				{
					continue;
				}
				m_getItemPopup.Rebuild(item.baseid, item.quantity, item.note);
				m_getItemPopup.Open();
				yield return new WaitUntil(() => m_getItemPopup.IsAppeared);
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
				yield return new WaitWithCondition(10f, delegate
				{
					if ((bool)m_skipItemPopupTrigger && m_skipItemPopupTrigger.IsTriggered)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						return true;
					}
					return UJKIO.IsDecideTrigger();
				});
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				m_getItemPopup.Close();
				yield return new WaitUntil(() => m_getItemPopup.IsDisappeared);
			}
			// Titles are granted elsewhere and only displayed here, so without the popup there is
			// nothing left to do.
			if (!m_getItemPopup)
			{
				yield break;
			}
			yield return m_itemIconPool.Reload(from _item in m_receivedTitles
											   select BaseID.MakeIdentifier(ItemCategory.TITLE, _item.id));
			foreach (ShogoParam title in m_receivedTitles)
			{
				m_getItemPopup.Rebuild(BaseID.MakeIdentifier(ItemCategory.TITLE, title.id), 1, null);
				m_getItemPopup.Open();
				yield return new WaitUntil(() => m_getItemPopup.IsAppeared);
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
				// Unlike gift popups, title popups have no time limit and stay until skip or
				// decide.
				yield return new WaitUntil(delegate
				{
					if ((bool)m_skipItemPopupTrigger && m_skipItemPopupTrigger.IsTriggered)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						return true;
					}
					return UJKIO.IsDecideTrigger();
				});
				m_timerSystem.PauseTimer();
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				m_getItemPopup.Close();
				yield return new WaitUntil(() => m_getItemPopup.IsDisappeared);
			}
		}

		private IEnumerator CoTutorialSelect()
		{
			// The prompt opens with nothing selected. Decide counts only after a choice, but timer
			// expiry decides even on NoSelect, which CoMain treats as going to the menu.
			m_tutorialSel.Open(ModeSelTutorialSel.Option.NoSelect);
			m_timerSystem.StartTimer(10f);
			// A half-second lock, so a press carried over from the previous screen isn't taken as
			// a choice.
			yield return new WaitForSeconds(0.5f);
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
			while (!m_tutorialSel.IsDecided)
			{
				if (m_timerSystem.IsFinish || (UJKIO.IsDecideTrigger() && m_tutorialSel.SelectMenu != ModeSelTutorialSel.Option.NoSelect))
				{
					m_tutorialSel.Decide();
				}
				else if (UJKIO.IsTrigger(BooleanInputType.MENU_RIGHT))
				{
					m_tutorialSel.Select(ModeSelTutorialSel.Option.Cancel);
				}
				else if (UJKIO.IsTrigger(BooleanInputType.MENU_LEFT))
				{
					m_tutorialSel.Select(ModeSelTutorialSel.Option.Accept);
				}
				else if (m_modeSelectTutorialTrigger.IsTriggerConfirm)
				{
					m_tutorialSel.Select(ModeSelTutorialSel.Option.Accept);
					m_tutorialSel.Decide();
				}
				else if (m_modeSelectTutorialTrigger.IsTriggerCancel)
				{
					m_tutorialSel.Select(ModeSelTutorialSel.Option.Cancel);
					m_tutorialSel.Decide();
				}
				yield return null;
			}
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
			// The timer is paused rather than left running, so the next step starts a fresh
			// countdown.
			m_timerSystem.PauseTimer();
		}

		private IEnumerator CoBirthday()
		{
			if (!m_Parameter.IsCardEntry)
			{
				yield break;
			}
			if (CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.ON)
			{
				yield break;
			}
			List<BirthdayDataParam> birthdayData = m_Parameter.GetBirthday();
			bool finish = false;
			// One flag, set by the UI callback, and one reused WaitWhile; finish is reset before
			// each Open so that the same wait blocks again.
			Action finishCallback = delegate
			{
				finish = true;
			};
			WaitWhile wait = new WaitWhile(() => !finish);
			foreach (BirthdayDataParam item in birthdayData)
			{
				// reward1 is always listed; rewards 2 and 3 only when they are non-empty.
				List<string> list = new List<string>();
				list.Add(item.reward1);
				if (!string.IsNullOrEmpty(item.reward2))
				{
					list.Add(item.reward2);
				}
				if (!string.IsNullOrEmpty(item.reward3))
				{
					list.Add(item.reward3);
				}
				// An entry is skipped only when every listed reward is owned. Example: owning two
				// of three shows it, and Add is called for all three.
				bool isPossessedAll = true;
				foreach (string itemid in list)
				{
					if (!IsPossession(itemid))
					{
						isPossessedAll = false;
						break;
					}
				}
				if (!isPossessedAll)
				{
					finish = false;
					m_BirthdayUI.Open(item.chara_id, item.comment1, item.comment2, list, finishCallback);
					yield return wait;
					foreach (string reward in list)
					{
						XrpcDataManager.Instance.Add(reward, 1);
					}
				}
			}
		}

		/// <summary>
		/// Card entry outside private match only; hands the event data looked up under this key to
		/// EventManager.
		/// </summary>
		private IEnumerator CoQMAVerUpEvent()
		{
			if (!m_Parameter.IsCardEntry)
			{
				yield break;
			}
			if (CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.ON)
			{
				yield break;
			}
			SystemEventData2307QMA systemEventData2307QMA = SystemDataManager.Instance.GetEventData<SystemEventData2307QMA>("2307QMA");
			yield return EventManager.StartModeSelectEvent(systemEventData2307QMA);
		}

		/// <summary>
		/// Same guards as the other event; only the event key and data type differ.
		/// </summary>
		private IEnumerator CoTALBETOR2023Event()
		{
			if (!m_Parameter.IsCardEntry)
			{
				yield break;
			}
			if (CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.ON)
			{
				yield break;
			}
			SystemEventData2309TALBETOR2023 systemEventData2309TALBETOR = SystemDataManager.Instance.GetEventData<SystemEventData2309TALBETOR2023>("2309TALBETOR2023");
			yield return EventManager.StartModeSelectEvent(systemEventData2309TALBETOR);
		}

		private IEnumerator CoLeagueOpen()
		{
			(bool isLeague, int id) tuple = m_Parameter.IsLeagueRankReset();
			bool isLeague = tuple.isLeague;
			int leagueId = tuple.id;
			if (!isLeague)
			{
				yield break;
			}
			GameConstants.MatchingRank maxMatchingRank = XrpcDataManager.Instance.UserPlay.MatchingRank;
			GameConstants.MatchingRank rank;
			int exp;
			// Relies on enum order. Ranks up to RANK_0004 keep their rank and exp; higher ones
			// drop with 50 exp: up to 0005 to 0004, up to 0007 to 0005, up to 0008 to 0007, above
			// to 0008. Example: RANK_0006 becomes RANK_0005.
			if (maxMatchingRank <= GameConstants.MatchingRank.RANK_0004)
			{
				rank = maxMatchingRank;
				exp = XrpcDataManager.Instance.UserPlay.MatchExp;
			}
			else if (maxMatchingRank <= GameConstants.MatchingRank.RANK_0005)
			{
				rank = GameConstants.MatchingRank.RANK_0004;
				exp = 50;
			}
			else if (maxMatchingRank <= GameConstants.MatchingRank.RANK_0007)
			{
				rank = GameConstants.MatchingRank.RANK_0005;
				exp = 50;
			}
			else if (maxMatchingRank <= GameConstants.MatchingRank.RANK_0008)
			{
				rank = GameConstants.MatchingRank.RANK_0007;
				exp = 50;
			}
			else
			{
				rank = GameConstants.MatchingRank.RANK_0008;
				exp = 50;
			}
			XrpcDataManager.Instance.UserPlay.SetMatchingRank(rank, exp);
			string receiptBaseId = null;
			// Only the first league-title receipt is granted, with quantity 1, and its baseid is
			// passed to the view.
			IEnumerable<UserReceiptData> presentList = from _item in m_currentPresentReceipts
													   where BaseID.GetCategory(_item.baseid) == ItemCategory.LEAGUE_TITLE
													   select _item;
			if (presentList.Count() > 0)
			{
				UserReceiptData firstReceipt = presentList.First();
				receiptBaseId = firstReceipt.baseid;
				if (XrpcDataManager.Instance.Add(firstReceipt.baseid, 1))
				{
					XrpcDataManager.Instance.AddReceivedReceipt(firstReceipt.ghid);
				}
			}
			GameConstants.MatchingRank max_rank = m_Parameter.GetMaxMatchingRank();
			// Skipping more than one league hides the previous best rank and title. Example:
			// league 12 after last playing 10 gives a difference of 2 and a reset; after 11 they
			// stay.
			if (leagueId - m_Parameter.LastPlayLeagueId() > 1)
			{
				max_rank = GameConstants.MatchingRank.NONE;
				receiptBaseId = null;
			}
			XrpcDataManager.Instance.LeagueData.SetSeasonRank(leagueId, GameConstants.MatchingRank.NONE, 0);
			// Each CallbackReceiver is yielded until the view invokes its callback, so Load
			// finishes before ViewStart begins.
			CallbackReceiver callbackReceiver = new CallbackReceiver();
			m_LeagueView.Load(rank, m_Parameter.GetLeagueTitle(), max_rank, receiptBaseId, callbackReceiver.Callback);
			yield return callbackReceiver;
			CallbackReceiver callbackReceiver2 = new CallbackReceiver();
			m_LeagueView.ViewStart(callbackReceiver2.Callback);
			yield return callbackReceiver2;
		}

		private IEnumerator CoOpenMission()
		{
			// Missions don't auto-open when the tutorial was accepted, for guests, in private
			// match, or when the window reports it isn't open.
			if (m_tutorialSel.SelectMenu == ModeSelTutorialSel.Option.Accept)
			{
				yield break;
			}
			if (!m_Parameter.IsCardEntry)
			{
				yield break;
			}
			if (CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.ON)
			{
				yield break;
			}
			if (m_missionWindow == null)
			{
				yield break;
			}
			if (m_missionWindow.GetisNotOpen())
			{
				yield break;
			}
			// The mission button is disabled while the window is opened automatically, and
			// CoModeSelect enables it again.
			m_missionWindow.EnableMissionButton(false);
			m_missionWindow.EnableSetting = true;
			yield return null;
			m_timerSystem.StartTimer(m_missionThirdnterval);
			m_missionWindow.OpenWindow();
			yield return new WaitWhile(() => m_missionWindow.IsMoving());
			// Waits until the countdown expires or the user closes the window; a still-open window
			// is then closed by code.
			yield return new WaitWhile(() => !m_timerSystem.IsFinish && !m_missionWindow.IsClose());
			yield return null;
			if (m_missionWindow.IsOpen())
			{
				m_missionWindow.CloseWindow();
			}
			yield return new WaitWhile(() => m_missionWindow.IsMoving());
			m_missionWindow.EnableSetting = false;
			yield return new WaitForSeconds(0.3f);
		}

		private static bool IsPossession(string itemid)
		{
			return XrpcDataManager.Instance.Check(itemid);
		}

		private IEnumerator CoModeSelect()
		{
			// Starts from the saved mode. A card user on RANK_0001 with no battles this session is
			// steered to practice, with the appeal animation.
			GameConstants.Mode selectMode = XrpcDataManager.Instance.UserCustomize.SelectMode;
			if (m_playBattleCount <= 0 && UJKPlaySession.Instance.isCardEntry && XrpcDataManager.Instance.UserPlay.MatchingRank == GameConstants.MatchingRank.RANK_0001)
			{
				selectMode = GameConstants.Mode.PRACTICE;
				m_PracticeAppeal.SetTrigger("in");
			}
			// The mission button is usable during the menu only for card entry with private match
			// OFF; CoTerm stops the watcher started here.
			if (UJKPlaySession.Instance.isCardEntry && CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.OFF)
			{
				m_missionWindow.EnableSetting = true;
				m_missionWindow.StartCloseLimitWatcher();
				m_missionWindow.EnableMissionButton(true);
			}
			m_modeSel.Rebuild(selectMode);
			m_timerSystem.StartTimer(30f);
			m_timerObject.PlayCountSfx();
			// A touch guard and half-second delay before input opens, as in the other menus.
			yield return new WaitForSeconds(0.5f);
			m_modeSel.SetActiveTouchGuard(isActive: false);
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
			// Coming back straight from the tutorial counts as a single play mission. After a continue
			// the history starts with Tutorial only to grey it out, so that does not count.
			if (!m_isFirstAccessAfterContinue && m_Parameter?.History?.Any() == true && m_Parameter.History.Last() == ModeSelectOption.Tutorial)
			{
				XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.MODE_SINGLE_PLAY);
			}
			while (!m_modeSel.IsDecided)
			{
				// Input is ignored while the mission window is open, but the countdown keeps
				// running, so after closing it, an expired timer decides at once.
				if (m_missionWindow.IsClose())
				{
					if (m_timerSystem.IsFinish || UJKIO.IsDecideTrigger() || m_modeSelectTrigger.IsTriggerDecide)
					{
						m_modeSel.Decide();
						// Modes missing from this switch leave m_selectedMode unchanged.
						switch (m_modeSel.SelectMenu)
						{
							case GameConstants.Mode.VERSUS_LOCAL:
								m_selectedMode = ModeSelectOption.Local;
								break;
							case GameConstants.Mode.TUTORIAL:
								m_selectedMode = ModeSelectOption.Tutorial;
								break;
							case GameConstants.Mode.VERSUS_ZENKOKU:
								m_selectedMode = ModeSelectOption.Zenkoku;
								break;
							case GameConstants.Mode.CUSTOMIZE:
								m_selectedMode = ModeSelectOption.Shop;
								break;
							case GameConstants.Mode.SHOGOIN_RAID:
								m_selectedMode = ModeSelectOption.Sakasama;
								break;
							case GameConstants.Mode.PRACTICE:
								m_selectedMode = ModeSelectOption.Practice;
								break;
						}
					}
					else if (UJKIO.IsTrigger(BooleanInputType.MENU_LEFT))
					{
						m_modeSel.Forward();
					}
					else if (UJKIO.IsTrigger(BooleanInputType.MENU_RIGHT))
					{
						m_modeSel.Next();
					}
					else if (m_modeSelectTrigger.IsTriggerShowInformation)
					{
						// The menu input is turned off while the information popup runs without a
						// version check or its own timer, then turned back on.
						UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
						yield return StartCoroutine(CoInformation(checkVersion: false, timerControl: false));
						UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
					}
				}
				yield return null;
			}
			m_modeSel.SetActiveTouchGuard(isActive: true);
			m_missionWindow.EnableMissionButton(false);
			m_timerSystem.PauseTimer();
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Shows practice titles on return from the tutorial: history must contain Tutorial and
		/// disables bit 4 must be clear.
		/// </summary>
		private IEnumerator CoGetShogoinModeSelect()
		{
			if (m_Parameter == null)
			{
				yield break;
			}
			if (!m_Parameter.IsCardEntry)
			{
				yield break;
			}
			if (CabinetManager.Game.unSaveData.PrivateMatch == GameOptionsDef.PrivateMatch.ON)
			{
				yield break;
			}
			if (!m_getItemPopup)
			{
				yield break;
			}
			List<ShogoParam> shogoParamList = new List<ShogoParam>();
			int disables = SystemDataManager.Instance.ModeSelectConfig.disables;
			IEnumerable<ModeSelectOption> enumerable = m_Parameter?.History ?? Enumerable.Empty<ModeSelectOption>();
			IEnumerable<ModeSelectOption> history = enumerable;
			if ((disables & 4) == 0 && history.Contains(ModeSelectOption.Tutorial))
			{
				shogoParamList.AddRange(ShogoDataManager.Instance.GetPracticingShogo());
			}
			yield return m_itemIconPool.Reload(from _item in shogoParamList
											   select BaseID.MakeIdentifier(ItemCategory.TITLE, _item.id));
			foreach (ShogoParam item in shogoParamList)
			{
				m_getItemPopup.Rebuild(BaseID.MakeIdentifier(ItemCategory.TITLE, item.id), 1);
				m_getItemPopup.Open();
				yield return new WaitUntil(() => m_getItemPopup.IsAppeared);
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
				// No time limit, as with the titles in CoPresentFlow.
				yield return new WaitUntil(delegate
				{
					if ((bool)m_skipItemPopupTrigger && m_skipItemPopupTrigger.IsTriggered)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						return true;
					}
					return UJKIO.IsDecideTrigger();
				});
				m_timerSystem.PauseTimer();
				UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
				m_getItemPopup.Close();
				yield return new WaitUntil(() => m_getItemPopup.IsDisappeared);
			}
		}

		private IEnumerator CoBattleSelect()
		{
			// Skipped when local matching is unavailable, so m_selectedMode stays Zenkoku as set
			// by CoModeSelect.
			if (!m_isSelectableLocalMatching)
			{
				yield break;
			}
			m_battleSel.Open(ModeSelBattleSelect.MENU.NONE);
			m_timerSystem.StartTimer(10f);
			yield return new WaitForSeconds(0.5f);
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
			while (!m_battleSel.IsDecided)
			{
				// Timer expiry or decide ends the menu even with NONE highlighted, which the
				// default arm maps to Zenkoku.
				if (m_timerSystem.IsFinish || UJKIO.IsDecideTrigger())
				{
					m_battleSel.Decide();
				}
				else if (UJKIO.IsTrigger(BooleanInputType.MENU_RIGHT))
				{
					m_battleSel.Select(ModeSelBattleSelect.MENU.ZENKOKU);
					isLocalMatch = false;
				}
				else if (UJKIO.IsTrigger(BooleanInputType.MENU_LEFT))
				{
					m_battleSel.Select(ModeSelBattleSelect.MENU.LOCAL);
					isLocalMatch = true;
				}
				else if (m_modeSelectBattleSelectTrigger.IsTriggerZenkoku)
				{
					m_battleSel.Select(ModeSelBattleSelect.MENU.ZENKOKU);
					isLocalMatch = false;
					m_battleSel.Decide();
				}
				else if (m_modeSelectBattleSelectTrigger.IsTriggerLocal)
				{
					m_battleSel.Select(ModeSelBattleSelect.MENU.LOCAL);
					isLocalMatch = true;
					m_battleSel.Decide();
				}
				yield return null;
			}
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
			m_selectedMode = m_battleSel.SelectMenu switch
			{
				ModeSelBattleSelect.MENU.ZENKOKU => ModeSelectOption.Zenkoku,
				ModeSelBattleSelect.MENU.LOCAL => ModeSelectOption.Local,
				_ => ModeSelectOption.Zenkoku,
			};
			m_timerSystem.PauseTimer();
		}

		private IEnumerator CoPracticeSettings()
		{
			m_practiceSetting.Open();
			m_timerSystem.StartTimer(20f);
			yield return new WaitForSeconds(0.5f);
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: true);
			// Only timer expiry or decide finish the panel; the settings themselves are edited
			// inside m_practiceSetting.
			while (!m_practiceSetting.IsDecided)
			{
				if (m_timerSystem.IsFinish || UJKIO.IsDecideTrigger())
				{
					m_practiceSetting.Decide();
				}
				yield return null;
			}
			// Saved so that CoInit preloads these values on the next visit.
			XrpcDataManager.Instance.UserCustomize.SetPracticeModeParameter(m_practiceSetting.SelectCpuLevel, m_practiceSetting.SelectStageName, m_practiceSetting.IsFirstOniTurn);
			UJKIO.SetBoolean(BooleanOutputType.GAME_OPERATABLE, val: false);
			m_timerSystem.PauseTimer();
		}

		private IEnumerator CoTerm()
		{
			// Each mode picks its upper-screen wipe, and the lower screen always uses TYPE1; any
			// other value falls to the simple wipe.
			switch (m_selectedMode)
			{
				case ModeSelectOption.Local:
				case ModeSelectOption.Zenkoku:
				case ModeSelectOption.Practice:
					WipeManager.Instance.WipeIn(WipeType.MODE_VS, WipeManager.ScreenFlag.UPPER);
					WipeManager.Instance.WipeIn(WipeType.TYPE1, WipeManager.ScreenFlag.LOWER);
					yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
					break;
				case ModeSelectOption.Tutorial:
					WipeManager.Instance.WipeIn(WipeType.TUTORIAL, WipeManager.ScreenFlag.UPPER);
					WipeManager.Instance.WipeIn(WipeType.TYPE1, WipeManager.ScreenFlag.LOWER);
					yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
					break;
				case ModeSelectOption.Shop:
					WipeManager.Instance.WipeIn(WipeType.CUSTOM, WipeManager.ScreenFlag.UPPER);
					WipeManager.Instance.WipeIn(WipeType.TYPE1, WipeManager.ScreenFlag.LOWER);
					yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
					break;
				case ModeSelectOption.Sakasama:
					WipeManager.Instance.WipeIn(WipeType.SHOGOIN_RAID, WipeManager.ScreenFlag.UPPER);
					WipeManager.Instance.WipeIn(WipeType.TYPE1, WipeManager.ScreenFlag.LOWER);
					yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
					break;
				default:
					WipeManager.Instance.WipeIn(WipeType.SIMPLE, WipeManager.ScreenFlag.UPPER);
					WipeManager.Instance.WipeIn(WipeType.TYPE1, WipeManager.ScreenFlag.LOWER);
					yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
					break;
			}
			// The result is set only after the wipe covers the screens, just before Exit.
			base.userData.sceneReturn = m_selectedMode;
			m_missionWindow.StopCloseLimitWatcher();
			Exit();
		}

		/// <summary>
		/// The skip interval runs first, so a press held from before isn't taken; the total time
		/// counts from the start. Example: waitTime 5 and skip 0.5 accept a press between 0.5 s and
		/// 5 s.
		/// </summary>
		private IEnumerator CoWait(float waitTime, float skipInterval = 0.5f, bool enableSE = true)
		{
			float startTime = Time.time;
			yield return new WaitForSeconds(skipInterval);
			while (Time.time - startTime < waitTime)
			{
				if (UJKIO.IsDecideTrigger())
				{
					if (!enableSE)
					{
						break;
					}
					UJKAudio.PlaySfx("SFX_SYS_INPUT1");
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Releases the four pools and turns the mission window's setting off when the scene object
		/// is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			base.OnDestroy();
			m_characterIconPool.Dispose();
			m_itemIconPool.Dispose();
			m_characterImagePool.Dispose();
			m_informationPool.Dispose();
			m_missionWindow.EnableSetting = false;
		}
	}
}
