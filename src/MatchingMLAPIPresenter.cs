/*
 * Runs the matching lobby screen for a networked match. SetEnv pulls the game data stores from the
 * event hub, subscribes to skill and dash-gauge events, hands one shared chat event object to
 * every chat receiver, and sets initialized; Dispose removes those subscriptions and clears the
 * stores. Update uses that state each frame to drive the three charging sound channels and, once
 * MainWipeOut has set isLobby, to keep the balloon tips on the client's unit. Mode selection and
 * wipe waits turn coroutines into Tasks through a TaskCompletionSource. Name plates load as
 * addressable assets, and their load operations are kept so that Dispose or OnDestroy can release
 * them.
 */
using ChaseGame;
using ChaseGame.Battle;
using ChaseGame.Customize;
using ChaseGame.Customize.UI;
using ChaseGame.Profile;
using ChaseGame.UserData;
using kamunity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Multiplayer.MLAPI.Samples.PhaseSample;
using UnityEngine;
using UnityEngine.AddressableAssets;
using USnd;

public class MatchingMLAPIPresenter : MonoBehaviour, IOutputMatchingMLAPI, IDisposable
{
	#region field

	[SerializeField]
	private SelectMatchMakeModePresenter FSelectMatchMakeModePresenter;

	[SerializeField]
	private MatchMakeReadyPresenter FMatchMakeReadyPresenter;

	/// <summary>
	/// UI表示系
	/// </summary>

	[SerializeField]
    private MatchingMLAPIViewMain m_ViewMain;											///< メインビュー。
	[SerializeField]
	private BalloonTipsRoot m_BalloonTips;                                              ///< 吹き出しTips
	[SerializeField]
	private List<ChatUIEventReceiver> m_ChatEventReceiver;                              ///< チャットのイベントレシーバー
	[Space]
	[SerializeField]
	private CharacterAchievementView m_achievementView;									///< スコア表示

	/// <summary>
	/// -1 means no BGM has been chosen; GetSelectedMatchingBGM and PlayBGM both treat it as
	/// DEFAULT_MATCHING_BGM.
	/// </summary>
	private int MatchingBGMID = -1;

	/// <summary>
	/// 依存
	/// </summary>

	private NetworkingEventHub eventHub;

	private IGameMainDataStores gameMainDataStores;

	/// <summary>
	/// Only MainWipeOut sets this. It gates balloon tip tracking in Update and the join sound in
	/// ReadyCount.
	/// </summary>
	private bool isLobby;
	/// <summary>
	/// True from SetEnv until Dispose. Update reads battleTeamStore and gameMainDataStores only
	/// while it is set.
	/// </summary>
	private bool initialized;

	private IBattleTeamStore battleTeamStore;
	private IBattlePlayerForUIDataStore battlePlayerDataStore;

	/// <summary>
	/// Awake sets this from the user's mode. After that, SetMatchingButtonAvailable(false) and
	/// Dispose can only clear it, so customize buttons stay off for the rest of this object's life.
	/// </summary>
	private bool IsCustomizeEnable = true;

	/// <summary>
	/// Copied from the mode presenter in WaitSelectMatchMakeMode; it stays empty until that await
	/// finishes.
	/// </summary>
	public string SelectedServerIpAddress { get; private set; } = string.Empty;

	private BattlePresenterSE presenterSE;

	private IMatchingUIEvent uiEvent;
	#endregion field

	private const string DEFAULT_MATCHING_BGM = "BGM_SELECT1";

	[SerializeField]
	private AssetReferenceGameObject ClinetNamePlateAsset;

	[SerializeField]
	private AssetReferenceGameObject OtherNamePlateAsset;

	/// <summary>
	/// Holds one load operation per CreatePlayerNamePlate or CreateOtherNamePlate call, so
	/// ClearNamePlate can release the loaded assets later. The list grows until it is cleared.
	/// </summary>
	private List<ContentsAssetLoadOperator<GameObject>> namePlateObjAopList = new List<ContentsAssetLoadOperator<GameObject>>();

	/// <summary>
	/// Unity MonoBehaviour
	/// </summary>
	/// <remarks>
	/// 破棄
	/// </remarks>
	void OnDestroy()
	{
		// Releases the name plate assets even when Dispose was never called. ClearNamePlate
		// empties the list, so running it after Dispose releases nothing twice.
		ClearNamePlate();
	}

	/// <summary>
	/// 片付け
	/// </summary>
	public void Dispose()
	{
		Debug.Log($"{GetType()} Dispose()");

		ClearNamePlate();

		// Removes the same handlers SetEnv added. Because gameMainDataStores is nulled at the end,
		// this block is skipped when Dispose runs before SetEnv or runs a second time.
		if (gameMainDataStores != null)
		{
			var skillStore = gameMainDataStores.SkillDataStore;
			skillStore.OnChange -= skillOnChange;
			skillStore.OnChangeSkill -= skillOnChangeSkill;
			skillStore.OnChangeEnableRole -= skillOnChangeEnable;
			skillStore.OnChangeEnough -= skillOnChangeEnough;
			skillStore.OnChangeGauge -= skillOnChangeGauge;
			skillStore.OnPlaySkill -= skillOnPlay;
		}

		if(uiEvent != null)
		{
			foreach(var receiver in m_ChatEventReceiver)
			{
				receiver.ResetEvent(uiEvent);
			}
		}

		if(gameMainDataStores != null)
		{
			var dashGauge = gameMainDataStores.RuleJudgements.DashGauge;
			dashGauge.OnChangeGaugeEnergy -= onChangeGauge;
		}

		m_ViewMain.Dispose();

		battleTeamStore = null;
		battlePlayerDataStore = null;

		if (presenterSE != null) 
		{
			presenterSE.Dispose(); 
			presenterSE = null;
		}

		gameMainDataStores = null;

		// Clearing this stops Update from touching the stores that were just nulled above.
		initialized = false;
		IsCustomizeEnable = false;
	}

	private void Update()
	{
		if(isLobby)
		{
			if (initialized)
			{
				// A negative entry number means the client has no slot yet, so there is no unit to
				// follow.
				if (battleTeamStore.ClientPlayerEntryNumber >= 0)
				{
					m_BalloonTips.UpdateTarget(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit().GameObject.transform);
				}
			}
		}

		if (initialized)
		{
			// Sets three flags each frame. As a chaser, Mine covers the client's own charging or
			// auto-charging, and Friend covers any other chaser. As a getter, Enemy covers every
			// member, the client included. Example: a chaser client at entry 1, with entry 0 as a
			// charging getter and entry 2 as an auto-charging chaser, gives Mine false, Friend
			// true and Enemy false.
			var myNumber = battleTeamStore.ClientPlayerEntryNumber;
			if (myNumber >= 0) 
			{
				var member = battleTeamStore.Members[battleTeamStore.ClientPlayerEntryNumber];
				var myCharging = false;
				var allyCharging = false;
				var otherCharging = false;
				if (member.Role == GameConstants.Role.CHASER)
				{
					for (int i = 0; i < battleTeamStore.Members.Length; i++) 
					{
						var isCharging = gameMainDataStores.PlayerKeyPowerStore.IsCharging(i);
						var isAutoCharging = gameMainDataStores.PlayerKeyPowerStore.IsAutoCharging(i);
						if (i == myNumber)
						{
							myCharging |= isCharging;
							myCharging |= isAutoCharging;
						}
						else
						{
							if(battleTeamStore.Member(i).Role == GameConstants.Role.CHASER)
							{
								allyCharging |= isCharging;
								allyCharging |= isAutoCharging;
							}
						}
					}
				}
				else if(member.Role == GameConstants.Role.GETTER)
				{
					// Any team that is not BLUE maps to the RED entry team.
					var masterTeam = ((GameConstants.Team)(int)member.Team == GameConstants.Team.BLUE) ? BattleTeamDefs.EntryTeam.BLUE : BattleTeamDefs.EntryTeam.RED;
					eventHub.GameMasterDataAccessEventHub.GameMainDataStores.MasterKeyStore.MasterKeyPower(masterTeam);
					for (int i = 0; i < battleTeamStore.Members.Length; i++) 
					{
						var isCharging = gameMainDataStores.PlayerKeyPowerStore.IsCharging(i);
						var isAutoCharging = gameMainDataStores.PlayerKeyPowerStore.IsAutoCharging(i);
						otherCharging |= isCharging;
						otherCharging |= isAutoCharging;
					}
				}
				presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Mine, myCharging);
				presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Friend, allyCharging);
				presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Enemy, otherCharging);
			}
		}
	}

	#region initialize wipeOut

	/// <summary>
	/// Call this once before any method that reads the stores, and before MainWipeOut, which reads
	/// eventHub. Each call subscribes the handlers again, and Dispose removes only one set.
	/// </summary>
	public void SetEnv(
		NetworkingEventHub eh)
	{
		eventHub = eh;
		gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;

		var skillStore = gameMainDataStores.SkillDataStore;
		skillStore.OnChange += skillOnChange;
		skillStore.OnChangeSkill += skillOnChangeSkill;
		skillStore.OnChangeEnableRole += skillOnChangeEnable;
		skillStore.OnChangeEnough += skillOnChangeEnough;
		skillStore.OnChangeGauge += skillOnChangeGauge;
		skillStore.OnPlaySkill += skillOnPlay;

		// A new event object is made on each call and shared by all chat receivers; ShowChat
		// raises it.
		uiEvent = new MatchingUIEventMlapi();
		foreach (var receiver in m_ChatEventReceiver)
		{
			receiver.SetEvent(uiEvent);
		}

		var dashGauge = gameMainDataStores.RuleJudgements.DashGauge;
		dashGauge.OnChangeGaugeEnergy += onChangeGauge;

		battleTeamStore = gameMainDataStores.BattleTeamStore;
		battlePlayerDataStore = gameMainDataStores.BattlePlayerForUIDataStore;

		presenterSE = new BattlePresenterSE();

		initialized = true;

		// 実績の見つめ直し.
		if (m_achievementView)
		{
			var clientEntry = battleTeamStore.ClientPlayerEntryNumber;
			// A negative client entry is clamped to 0 so the Member lookup gets a valid index. For
			// example, -1 reads the role of member 0.
			if (clientEntry < 0) clientEntry = 0;

			var characterID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
			var role = battleTeamStore.Member(clientEntry).Role;
			var achievement = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(characterID);
			var accesaryPossesionCount = XrpcDataManager.Instance.PossessionData.GetAccessaryPossesionCountSliceChara(characterID, role);
			m_achievementView.Apply(
				achievement,
				accesaryPossesionCount,
				false, false, false, false);
		}
	}

	/// <summary>
	/// Needs SetEnv first because it reads eventHub. It registers four stores as tip targets and
	/// then turns on lobby tracking in Update.
	/// </summary>
	public void MainWipeOut()
	{
		SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.MAIN);
		m_BalloonTips.RegisterTipsTarget(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.ShutterStore);
		m_BalloonTips.RegisterTipsTarget(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.WarpPointMlapiStore);
		m_BalloonTips.RegisterTipsTarget(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BigJumpPointStore);
		m_BalloonTips.RegisterTipsTarget(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.ItemDataStore);
		isLobby = true;
	}

	public void SubWipeOut()
	{
		SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.SUB);
	}
	#endregion initialize wipeOut

	#region SelectMatching

	public SelectMatchMakeModePresenter.Mode SelectedMode { get; private set; }

	public bool IsSkipDemo
	{
		get { return FMatchMakeReadyPresenter.IsSkipDemo(); }
	}

	public MatchingMlapiEntityDefines.E_TeamMake TeamMake
	{
		get { return FMatchMakeReadyPresenter.TeamMake; }
	}

	/// <summary>
	/// The coroutine polls every frame until SelectedMode leaves none, then completes the task.
	/// After the await, this copies the mode and address, shows the finish button only in Island
	/// matching mode, and destroys the selection presenter, so it can be awaited only once.
	/// </summary>
	public async Task WaitSelectMatchMakeMode()
	{
		var tcs = new TaskCompletionSource<bool>();
		StartCoroutine(coWaitSelectMatchMakeMode(FSelectMatchMakeModePresenter, tcs));
		await tcs.Task;
		Debug.Log($"{GetType()} {FSelectMatchMakeModePresenter.SelectedMode}");
		SelectedMode = FSelectMatchMakeModePresenter.SelectedMode;
		SelectedServerIpAddress = FSelectMatchMakeModePresenter.ServerIpAddress;
		m_ViewMain.SetEnableMatchingFinishButton(MatchingConfig.GetMatchingMode() == MatchingConfig.MatchingMode.Island);
		Destroy(FSelectMatchMakeModePresenter.gameObject);
	}

	IEnumerator coWaitSelectMatchMakeMode(SelectMatchMakeModePresenter sp, TaskCompletionSource<bool> tcs)
	{
		// If the presenter's OnEnable already picked LocalMatch, the first check passes and the
		// task completes on the first poll.
		yield return new WaitWhile(() => sp.SelectedMode == SelectMatchMakeModePresenter.Mode.none);
		tcs.TrySetResult(true);
	}

	public void SelectReadyType()
	{
		FMatchMakeReadyPresenter.SelectReadyType();
	}

	public string GetSelectedMatchingBGM()
	{
		// An unset ID, or one missing from the master BGM data, both resolve to the default track.
		if (MatchingBGMID == -1)
		{
			return DEFAULT_MATCHING_BGM;
		}
		var selectedItem = MasterDataManager.GetInstance().Bgm.GetBGMItemData(MatchingBGMID);
		return selectedItem != null ? selectedItem.fullBGM : DEFAULT_MATCHING_BGM;
	}

	/// <summary>
	/// An unknown bgmID plays nothing but is still stored; GetSelectedMatchingBGM then falls back to
	/// DEFAULT_MATCHING_BGM.
	/// </summary>
	public void PlayBGM(int bgmID)
	{
		// -1 plays the default track explicitly, which matches how GetSelectedMatchingBGM reads
		// -1.
		if (bgmID == -1)
		{
			UJKAudio.PlayMenuBgm(DEFAULT_MATCHING_BGM);
		}
		else
		{
			var item = MasterDataManager.GetInstance().Bgm.GetBGMItemData(bgmID);
			if (item != null)
			{
				UJKAudio.PlayMenuBgm(item.fullBGM);
			}
		}
		MatchingBGMID = bgmID;
	}
	#endregion

	#region Lobby operate
	/// <summary>
	/// FROM InGameSceneら
	/// </summary>
	/// <param name="timeRemain"></param>
	public void LobbyTimeRemain(int timeRemain)
	{
		m_ViewMain.LobbyTimeRemain(timeRemain);
	}

	public void LobbyHarryUp()
	{
		m_ViewMain.LobbyHarryUp();
	}

	public void SetPlayerName(int entryNumber, string name, int titleID, int clientEntryNumber)
	{
		m_ViewMain.LobbyPlayerName(entryNumber, name, titleID, clientEntryNumber);
	}

	/// <summary>
	/// The view gets its role before SetEnv or after Dispose as well; without stores it falls back
	/// to CHASER. Only the client's own entry refreshes the customize buttons, and only while
	/// customizing is enabled.
	/// </summary>
	public void SetCharacterId(int entryNumber, int charaId, int clientEntryNumber)
	{
		m_ViewMain.LobbyCharacterId(entryNumber, charaId, clientEntryNumber);
		var role = GameConstants.Role.CHASER;
            if (gameMainDataStores != null && gameMainDataStores.BattleTeamStore != null)
            {
                role = gameMainDataStores.BattleTeamStore.Member(entryNumber).Role;
            }
        m_ViewMain.LobbyRole(entryNumber, role, clientEntryNumber);

		if (entryNumber == clientEntryNumber)
		{
			var characterId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
			var rolex = GameConstants.Role.CHASER;
            if (gameMainDataStores != null && gameMainDataStores.BattleTeamStore != null)
            {
                rolex = gameMainDataStores.BattleTeamStore.Member(clientEntryNumber).Role;
            }
			if (IsCustomizeEnable)
			{
				m_ViewMain.SetMatchingUIButtonAvailable(characterId, rolex);
			}
		}
	}

	/// <summary>
	/// The lobby role label updates even without stores. Everything after the null check needs
	/// SetEnv to have run.
	/// </summary>
	public void LobbyChangeRole(int entryNumber, GameConstants.Role role, int clientEntryNumber)
	{
		m_ViewMain.LobbyRole(entryNumber, role, clientEntryNumber);

		if (gameMainDataStores == null) return;
        
		if (entryNumber == clientEntryNumber)
		{
			if(gameMainDataStores.PhaseStore.Phase != GameMainPhaseDefine.Phase.BATTLE)
			{
				// The input sound plays only outside the battle phase.
				UJKAudio.PlaySfx("SFX_SYS_INPUT5");
			}
			m_ViewMain.ChatRole(role);
			m_ViewMain.OnSkillChangeRole(role);
			// Each skill slot is enabled only for a getter whose unique or common skill param
			// exists; a chaser gets both disabled.
			m_ViewMain.OnSkillEnable(gameMainDataStores.SkillDataStore.UniqueSkillParam(clientEntryNumber) != null && role == GameConstants.Role.GETTER,
					gameMainDataStores.SkillDataStore.CommonSkillParam(clientEntryNumber) != null && role == GameConstants.Role.GETTER);
			
			// 実績の見つめ直し.
			var characterId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
			var achievement = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(characterId);
			var accesaryPossesionCount = XrpcDataManager.Instance.PossessionData.GetAccessaryPossesionCountSliceChara(characterId, role);
			m_achievementView.Apply(
				achievement,
				accesaryPossesionCount,
				false, false, false, false);

			if (entryNumber == clientEntryNumber)
            {
				var characterId2 = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
				var rolex = GameConstants.Role.CHASER;
				if (gameMainDataStores != null && gameMainDataStores.BattleTeamStore != null)
				{
					// Reads the role held in the team store, not the role argument, when choosing
					// the displayed character buttons.
					rolex = gameMainDataStores.BattleTeamStore.Member(clientEntryNumber).Role;
				}
				// 表示キャラ
				if (IsCustomizeEnable)
                {
					m_ViewMain.SetMatchingUIButtonAvailable(characterId2, rolex);
                }
			}

			// Searches the scene for a character model and skips the update if none exists. CHASER
			// shows the Player display role; any other role shows Pac.
			var model = GameObject.FindObjectOfType<CustomizeUICharacterModel>();
			if(model != null)
            {
				model.UpdateDispRole(role == GameConstants.Role.CHASER ? CustomizeConstants.DisplayRole.Player : CustomizeConstants.DisplayRole.Pac);
			}
		}
	}

	/// <summary>
	/// Releases every pending or finished load and empties the list, so calling it again does
	/// nothing.
	/// </summary>
	private void ClearNamePlate()
	{
		// アドレッサブルアセット開放
		foreach (var aop in namePlateObjAopList)
		{
			aop.Release();
		}
		namePlateObjAopList.Clear();
	}

	/// <summary>
	/// 自分名前プレート
	/// </summary>
	public void CreatePlayerNamePlate(IBattlePlayerUnit player, int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData)
    {
		// Disposes any existing plate first, then starts an asynchronous load. The new plate is
		// assigned only in the completed callback, so player.NamePlate stays null until the asset
		// arrives.
		if (player != null && player.NamePlate != null)
		{
			player.NamePlate.Dispose();
			player.NamePlate = null;
		}

		var aop = ContentsAssetLoader.LoadAssetsByKey<GameObject>(ClinetNamePlateAsset.RuntimeKey);
		aop.completed += (_recv) =>
		{
			var go = GameObject.Instantiate(_recv.result2, player.GameObject.transform);

			player.NamePlate = new BattlePlayerUnitNamePlate(entryNumber, go, true, playerData.Name, gameMainDataStores);
			player.NamePlate.ChangePhase(GameMainPhaseDefine.Phase.LOBBY);
		};
		namePlateObjAopList.Add(aop);
    }

	/// <summary>
	/// 他人名前プレート
	/// </summary>
	public void CreateOtherNamePlate(IBattlePlayerUnit player, int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData)
    {
		if (player != null && player.NamePlate != null)
		{
			player.NamePlate.Dispose();
			player.NamePlate = null;
		}

		var aop = ContentsAssetLoader.LoadAssetsByKey<GameObject>(OtherNamePlateAsset.RuntimeKey);
		aop.completed += (_recv) =>
		{
			string temp;

			// The name is hidden when that player asked to hide it, or when the local user hides
			// battle member names. The label then uses the entry number plus one, so entry 0 shows
			// as player 1.
			if (playerData.HideName || XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember())
			{
				var playerNumberStr = TextMeshProUtility.ConvertFullWidthChar((entryNumber+1).ToString());
				temp = $"プレーヤー{playerNumberStr}";
			}
			else
			{
				temp = playerData.Name;
			}

			var go = GameObject.Instantiate(_recv.result2, player.GameObject.transform);

			player.NamePlate = new BattlePlayerUnitNamePlate(entryNumber, go, true, temp, gameMainDataStores);
			player.NamePlate.ChangePhase(GameMainPhaseDefine.Phase.LOBBY);
		};
		namePlateObjAopList.Add(aop);
	}

	/// <summary>
	/// Forwards dash energy to the player's plate. A plate still loading is null here and misses
	/// that update.
	/// </summary>
	private void onChangeGauge(int entryNumber, float energy)
	{
		var player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
		if (player != null)
		{
			player.NamePlate?.OnChangeDashGauge(energy);
		}
	}	
	
	/// <summary>
	/// 名前プレート消えろ
	/// </summary>
	public void DeleteNamePlate()
    {
		foreach (var player in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
		{
			if (player != null && player.NamePlate != null)
			{
				player.NamePlate.Dispose();
				player.NamePlate = null;
			}
		}
	}
	#endregion

	#region lobby CharacterModel operate
	/// <summary>
	/// Passing false clears IsCustomizeEnable for good, and passing true never sets it back.
	/// Per-character button availability applies only while customizing is enabled, but the overall
	/// flag is always passed to the view.
	/// </summary>
	public void SetMatchingButtonAvailable(bool isEnable)
	{
		var clientRole = GameConstants.Role.CHASER;
		if (gameMainDataStores != null && gameMainDataStores.BattleTeamStore != null)
		{
			var clientEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
			clientRole = gameMainDataStores.BattleTeamStore.Member(clientEntryNumber).Role;
		}
		// 表示キャラ
		var characterId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

		if (!isEnable)
        {
			IsCustomizeEnable = false;
        }

		if (IsCustomizeEnable)
		{
			m_ViewMain.SetMatchingUIButtonAvailable(characterId, clientRole);
		}

		m_ViewMain.SetMatchingUIButtonAvailable(IsCustomizeEnable);
	}

	public void SetMatchingUIEnable(bool isEnable)
    {
		m_ViewMain.SetMatchingUIEnable(isEnable);
    }
	#endregion

	#region Skill
	public void skillInitialize(int idSp, int idGen, string skillNameSp, string skillNameGen, GameConstants.Role startRole)
	{
		m_ViewMain.SkillInitialize(
			idSp, idGen,
			skillNameSp, skillNameGen,
			startRole
		);
	}

	/// <summary>
	/// This handler and the skill handlers below forward events only when they concern the client's
	/// own entry number.
	/// </summary>
	private void skillOnPlay(int entryNumber, int skillID)
	{
		var inGameStore = gameMainDataStores;

		if (inGameStore.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			m_ViewMain.OnSkillPlay(
				entryNumber,
				skillID);
		}
	}

	private void skillOnChange(int aID, int entryNumber, SkillDataParam param, int skillLevel, bool enabled)
	{
		var inGameStore = gameMainDataStores;
		var clientEntryNumber = inGameStore.BattleTeamStore.ClientPlayerEntryNumber;
	}

	private void skillOnChangeSkill(int entryNumber, GameConstants.Skill selected)
	{
		var inGameStore = gameMainDataStores;

		if (inGameStore.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			m_ViewMain.OnSkillChange(
				selected
			);
		}
	}

	private void skillOnChangeEnough(int entryNumber, bool uniqueSkill, bool commonSkill)
	{
		var inGameStore = gameMainDataStores;

		if (inGameStore.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			m_ViewMain.OnSkillEnough(
				uniqueSkill,
				commonSkill
			);
		}
	}

	private void skillOnChangeEnable(int entryNumber, bool uniqueSkill, bool commonSkill)
	{
		var inGameStore = gameMainDataStores;

		if (inGameStore.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			m_ViewMain.OnSkillEnable(
				uniqueSkill,
				commonSkill
			);
		}
	}

	private bool skillGaugeMax;

	private void skillOnChangeGauge(int entryNumber, float g1Max100, float g2Max100, bool maxTrigger)
	{
		var inGameStore = gameMainDataStores;
		if (inGameStore.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			m_ViewMain.OnSkillGauge(
				g1Max100,
				g2Max100
			);

			skillGaugeMax = maxTrigger;
			skillMaxSe();
		}
	}

	private bool skillEnableRole;

	private void skillMaxSe()
	{
		if (skillEnableRole)
		{
			if (skillGaugeMax)
			{
			}
		}
	}
	#endregion

	#region Chat

	/// <summary>
	/// Needs SetEnv first. The receipt flag is true only in sakasama mode on a floor whose tower
	/// data is SOLO_ONI; every other case passes false.
	/// </summary>
	public void SetCustomizeChatIdList(List<int> getterChatIdList,List<int> chaserChatIdList)
	{
		var reqReceipt = false;

		// さか２なら　チャットの定数を変える 
		if ( gameMainDataStores.SakasamaDataStore.IsSakasamaMode )
		{
			var sakasamaFloor = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
			var towerData = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(sakasamaFloor);

			if (towerData.specialMode == SakasamaTowerParam.SPECIAL_TYPE.SOLO_ONI)
			{
				reqReceipt = true;
			}
			else
			{
				reqReceipt = false;
			}
		}


		m_ViewMain.ChatInitialize(getterChatIdList, chaserChatIdList,
				() => {
				},
				reqReceipt
				);
	}

	public void ShowChat(int entryNumber, int chatId, int clientEntryNumber)
	{
		// Chats sent by the client's own entry are not passed to the receivers.
		if (entryNumber != clientEntryNumber)
		{
			uiEvent.OnChatReceived(entryNumber, chatId);
		}
	}

	public void HostMode(bool isHost)
    {
		FMatchMakeReadyPresenter.IsHost(isHost);
	}

	/// <summary>
	/// Holds the highest connect count seen so far. For example, going from 2 to 3 plays the join
	/// sound and stores 3; dropping back to 2 plays nothing and leaves 3 stored.
	/// </summary>
	private int connectCount;

	public void ReadyCount(int readyCount,int connectCount, int humanCount, int memberCount)
	{
		if (isLobby && this.connectCount < connectCount)
		{
			UJKAudio.PlaySfx("SFX_SYS_MATCH1");
			this.connectCount = connectCount;
		}

		m_ViewMain.LobbyConnectedCount(humanCount, memberCount);
		FMatchMakeReadyPresenter.ReadyCount(readyCount, connectCount);
	}

	/// <summary>
	/// The setter adds the handler with += instead of replacing it, so each assignment registers
	/// one more handler.
	/// </summary>
	public Action<MatchingMlapiEntityDefines.ReadyType> OnReady
	{
		get { return FMatchMakeReadyPresenter.OnReady; }
		set { FMatchMakeReadyPresenter.OnReady += value; }
	}
	#endregion

	#region teambattle direction
	/// <summary>
	/// Destroys the ready presenter, so IsSkipDemo, TeamMake, HostMode, ReadyCount and OnReady all
	/// need to be used before this runs.
	/// </summary>
	public async Task ReadyClose()
	{
		Debug.Log($"{GetType()} enter ReadyClose");
		DeleteNamePlate();
		Destroy(FMatchMakeReadyPresenter.gameObject);

		UJKAudio.PlaySfx("SFX_SYS_MATCH6");

		await ASyncExceptionCatch.Await(m_ViewMain.LobbyOut());
		Debug.Log($"{GetType()} leave ReadyClose");
	}

	/// <summary>
	/// Starts both wipes, then polls the main wipe every 16 ms until it ends, stops all voices, and
	/// waits for the limiter wipe through a coroutine.
	/// </summary>
	public async Task Finish()
	{
		UJKAudio.PlaySfx("SFX_SYS_MATCH5");
		SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.CRASH, WipeManager.ScreenFlag.MAIN);
		SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.SIMPLE, WipeManager.ScreenFlag.SUB);
		while (!SingletonBehaviour<WipeManager>.Instance.IsEnd(WipeManager.ScreenFlag.MAIN))
		{
			await Task.Delay(16);
		}
		UJKAudio.StopAllVox();
		
		var tcs = new TaskCompletionSource<bool>();
		StartCoroutine(coFinishWipeWait(tcs));
		await tcs.Task;
	}

	IEnumerator coFinishWipeWait(TaskCompletionSource<bool> tcs)
	{
		// Lets one frame pass before polling the LIMITTER wipe.
		yield return null;
		yield return new WaitUntil(()=> SingletonBehaviour<WipeManager>.Instance.IsEnd(WipeManager.ScreenFlag.LIMITTER));
		tcs.TrySetResult(true);
	}

	/// <summary>
	/// With the demo skipped, this yields for only 1 ms. Otherwise it plays the VS presentation,
	/// using the solo variant on SOLO_ONI sakasama floors, stops the menu BGM, waits for the
	/// decision view, and then plays the role jingle.
	/// </summary>
	public async Task RoleChange(IBattlePlayerForUIDataStore iBPFUI, int clientCharaId, GameConstants.Role role, bool isSkipDemo)
	{
		Debug.Log($"{GetType()} enter RoleChange cId:{clientCharaId} role:{role}");

		if (isSkipDemo)
		{
			await Task.Delay(1);
		}
		else
		{
			m_ViewMain.LobbyOff();

			if (gameMainDataStores.SakasamaDataStore.IsSakasamaMode)
			{
				var sakasamaFloor = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
				var towerData = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(sakasamaFloor);
				if (towerData.specialMode == SakasamaTowerParam.SPECIAL_TYPE.SOLO_ONI)
				{
					m_ViewMain.VsInSoloOni(iBPFUI, role);
				}
				else
				{
					m_ViewMain.VsIn(iBPFUI, role);
				}
			}
			else
			{
				m_ViewMain.VsIn(iBPFUI, role);
			}
			UJKAudio.PlaySfx("SFX_SYS_MATCH2");

			UJKAudio.StopMenuBgm();

			await ASyncExceptionCatch.Await(m_ViewMain.Decision(role));
			var jingleId = UJKAudio.PlaySfx(role == GameConstants.Role.CHASER ? "SFX_SYS_MATCH3" : "SFX_SYS_MATCH4");

			// If the jingle failed to start, a fixed 7000 ms wait replaces it. Otherwise the loop
			// polls every 100 ms until the jingle stops.
			if (jingleId == AudioDefine.INSTANCE_ID_ERROR) await Task.Delay(7000);
			else
			{
				do
				{
					await Task.Delay(100);
				} while (UJKAudio.IsPlaying(jingleId));
			}
		}
			Debug.Log($"{GetType()} leave RoleChange");
	}
	#endregion

	private void Awake()
    {
		// Customizing starts disabled in ServerDemo mode and enabled in every other mode.
		IsCustomizeEnable = XrpcDataManager.Instance.UserCustomize.SelectMode != GameConstants.Mode.ServerDemo;
	}
}
