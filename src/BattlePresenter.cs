/*
 * Turns battle data-store events into HUD, minimap, sound and camera updates for the local client,
 * and drives the start, role-swap and end sequences of a match. SetEnv must run first to capture
 * the event hub and stores and to create the sound and music presenters. GameUIEventReceiver then
 * builds the UI event object, subscribes to store events and awaits coInitialize through a
 * TaskCompletionSource. Once that finishes, the initialized flag lets Update refresh the minimap
 * and charging sounds every frame. Dispose removes the same subscriptions and clears the flag, so
 * any new subscription added in setup needs a matching removal there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;
using ChaseGame.UI;
using ChaseGame.Network;
using ChaseGame.DataStore;
using ChaseGame.UserData;
using System.Threading.Tasks;
using static ChaseGame.SakasamaTowerParam;

public class BattlePresenter : MonoBehaviour, IOutputBattle, IDisposable
{
	/// <summary>
	/// Hub passed to SetEnv; the stores and the follow-camera event below are all reached through
	/// it.
	/// </summary>
	private NetworkingEventHub eventHub = null;

	private NetworkingGameMasterController gameMasterController = null;
	private IGameMainDataStores gameMainDataStores = null;
	private IBattleTeamStore battleTeamStore = null;
	private IBattlePlayerForUIDataStore battlePlayerDataStore = null;

	private GameUIEventReceiver gameUIEventReceiver = null;
	private IGameUIEvent gameUIEvent = null;
	private BattleConditionVoiceEventReceiver battleConditionVoiceEventReceiver = null;

	/// <summary>
	/// Last camera transform pushed by the follow-camera event; Update passes it to every minimap
	/// position call, and it stays null until the first camera update arrives.
	/// </summary>
	private Transform cameraTransform = null;

	private ISyncStageObjects syncStageObjects = null;
	
	private BattlePresenterSE presenterSE = null;
	private BattlePresenterBGM presenterBGM = null;

	/// <summary>
	/// Duration argument for the ONI target arrow shown in ShowTargetArrow.
	/// </summary>
	private const int SHOW_ARROW_TIME = 4;

	/// <summary>
	/// Found in the scene during GameUIEventReceiver; may be null, in which case
	/// RoleChangeMovieWait returns at once.
	/// </summary>
	private RoleChangeUI uiRoleChange = null;

	[SerializeField]
	private CharacterImage characterView = null;

	[SerializeField]
	private Animator characterViewEffect = null;

	/// <summary>
	/// Two sprite sets for the client's character, one per role, loaded in coInitialize;
	/// RebuildCharacterImage switches between them, so both must be loaded before it is called.
	/// </summary>
	private ContentsAssetLoadOperator<CharacterImageDataset> hitoCharacterAssets = null;
	private ContentsAssetLoadOperator<CharacterImageDataset> oniCharacterAssets = null;

	/// <summary>
	/// Set by FORCE_VISUAL buffs on the client player, one flag per buff source; if either is true,
	/// the ONI minimap shows every enemy.
	/// </summary>
	private bool enableSkillSearch = false;
	private bool enableAbilitySearch = false;
	private bool EnableSearch => enableSkillSearch || enableAbilitySearch;

	/// <summary>
	/// Gates Update: it becomes true only at the end of GameUIEventReceiver and false again in
	/// Dispose, so per-frame work never touches stores before setup has finished.
	/// </summary>
	private bool initialized = false;

	/// <summary>
	/// These two flags are written by separate skill events and combined in skillMaxSe, so the
	/// gauge-max sound plays only when the skill is usable and the gauge is full.
	/// </summary>
	private bool skillEnableRole = false;
	private bool skillGaugeMax = false;

	public void Dispose()
	{
		// Every subscription made in GameUIEventReceiver and coInitialize is removed here, so the
		// store events do not call into a disposed presenter.
		Debug.Log($"{GetType()} Dispose");
		((IDisposable)gameUIEvent).Dispose();
		gameUIEvent = null;

		presenterSE.Dispose();
		presenterSE = null;

		presenterBGM.Dispose();
		presenterBGM = null;

		this.hitoCharacterAssets?.Release();
		this.oniCharacterAssets?.Release();

		gameMainDataStores.ChatStore.OnBattleChat -= this.onChat;
		gameMainDataStores.MasterKeyStore.OnChangePower -= this.onChangeMasterKey;
		gameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger -= this.onClientDanger;
		gameMainDataStores.RuleJudgements.ClientDanger.OnTargetNear -= this.onTargetNear;
		gameMainDataStores.SkillDataStore.SkillEnki.OnCurse -= this.onCurseSadako;
		gameMainDataStores.SkillDataStore.SkillEnki.OnCursed -= this.onCursedSadako;
		gameMainDataStores.SkillDataStore.SkillTsubakiInvide.OnChangeDisplayOmenState -= this.onTsubakiSkillOmen;
		gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower -= this.onChangePlayerKeyPower;
		gameMainDataStores.SakasamaDataStore.OnChangeRuleStatus -= this.onChangeSakasamaRuleStatus;
		gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= this.onChangeTimeLeft;
		gameMainDataStores.BattleTimerStore.OnClientChangeTimeLeft -= this.onChangeTimeLeft;
		gameMainDataStores.BattleTeamStore.OnDown -= this.onDown;
		gameMainDataStores.BattleTeamStore.OnResetDown -= this.onResetDown;
		// The loop runs over the same CheckPoints array that coInitialize subscribed to, one
		// handler per check point.
		for(var i = 0; i < gameMainDataStores.CheckPointStore.CheckPoints.Length; ++i)
		{
			gameMainDataStores.CheckPointStore.CheckPoints[i].OnChangeCheckPoint -= this.onChangeCheckPoint;
		}
		gameMainDataStores.CheckPointStore.OnChangeCheckPointCount -= this.onChangeCheckPointCount;
		gameMainDataStores.SkillDataStore.OnChangeSkill -= this.onChangeCurrentSkill;
		gameMainDataStores.SkillDataStore.OnChangeEnableRole -= this.onChangeSkillEnableRole;
		gameMainDataStores.SkillDataStore.OnChangeEnough -= this.onChangeSkillEnough;
		gameMainDataStores.SkillDataStore.OnChangeGauge -= this.onChangeSkillGauge;
		gameMainDataStores.SkillDataStore.OnPlaySkill -= this.onPlaySkill;
		gameMainDataStores.BattleBuffEffectStore.OnChangeHideBuff -= OnChangeHideBuff;
		gameMainDataStores.BattleBuffEffectStore.OnChangeOtherBuff -= OnChangeOtherBuff;
		gameMainDataStores.ItemDataStore.OnPlayerUpdateItem -= onPlayerGetItem;
		eventHub.FollowCameraEventHub.UpdateTransform -= this.onCameraUpdateTransform;
		this.syncStageObjects = null;
		// Clearing the flag stops Update from reaching the nulled UI event and sound presenter.
		this.initialized = false;
	}

	/// <summary>
	/// Runs each frame after initialization: it places every player icon on the minimap, decides
	/// which icons are visible for the client's role, and works out whether the mine, friend and
	/// enemy charging loops should sound.
	/// </summary>
	private void Update()
	{
		if( initialized )
		{
			var clientEntryNumber = battleTeamStore.ClientPlayerEntryNumber;
			// A negative entry number means the local machine has no player entry, as with a
			// viewer; every icon is then shown and no charging sound is updated.
			if (clientEntryNumber < 0) 
			{
				for (var playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
				{
					var transform = battlePlayerDataStore.BattlePlayerForUI(playerNumber).Transform;
					gameUIEvent.SetPlayerPositionMiniMap.Invoke(playerNumber, transform, this.cameraTransform);
					gameUIEvent.SetPlayerMiniMapIconVisible.Invoke(playerNumber, true);
				}
				return;
			}

			// Each flag collects across all players whether anyone in its group is charging or
			// auto-charging; the three PlayCharging calls after the role branches turn each loop
			// on or off.
			var member = battleTeamStore.Members[clientEntryNumber];
			bool enableMine = false, enableFriend = false, enableEnemy = false;
			// HITO view: enemy icons follow the MinimapStore visibility, friendly icons are shown,
			// and the client's own charging sets enableMine while other HITO members set
			// enableFriend.
			if( member.Role == GameConstants.Role.HITO)
			{
				for (var playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
				{
					var transform = battlePlayerDataStore.BattlePlayerForUI(playerNumber).Transform;
					gameUIEvent.SetPlayerPositionMiniMap.Invoke(playerNumber, transform, this.cameraTransform);
					bool enable = false;
					if (this.battleTeamStore.IsEnemy(playerNumber)) {
						enable = this.gameMainDataStores.MinimapStore.GetPlayerVisible(playerNumber);
						gameUIEvent.SetPlayerMiniMapIconVisible?.Invoke(playerNumber, enable);
					} else {
						gameUIEvent.SetPlayerMiniMapIconVisible?.Invoke(playerNumber, true);
						// In SAKASAMA mode on a floor with the ONI_DISGUISED special mode,
						// friendly players whose number is at or above that rule's value get their
						// icon hidden, which overrides the true set just above.
						if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA) {
							var masterSakasama = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(XrpcDataManager.Instance.UserCustomize.SelectFloorID);
							if( masterSakasama.specialMode == SPECIAL_TYPE.ONI_DISGUISED ) {
								// The rule value is read at the position in ruleValue where
								// ruleType holds ONI_DISGUISED; e.g. with a value of 2, players 2
								// and 3 are hidden and players 0 and 1 stay shown.
								if (masterSakasama.ruleValue[Array.IndexOf(masterSakasama.ruleType, (int)SPECIAL_TYPE.ONI_DISGUISED)] <= playerNumber) {
									gameUIEvent.SetPlayerMiniMapIconVisible?.Invoke(playerNumber, false);
								}
							}
						}
					}

					bool isCharging = gameMainDataStores.PlayerKeyPowerStore.IsCharging(playerNumber);
					bool isAutoCharging = gameMainDataStores.PlayerKeyPowerStore.IsAutoCharging(playerNumber);
					if (playerNumber == clientEntryNumber)
					{
						enableMine = enableMine || isCharging;
						enableMine = enableMine || isAutoCharging;
					}
					else
					{
						if (this.battleTeamStore.Member(playerNumber).Role == GameConstants.Role.HITO)
						{
							enableFriend = enableFriend || isCharging;
							enableFriend = enableFriend || isAutoCharging;
						}
					}
				}
			}
			else if( member.Role == GameConstants.Role.ONI )
			{
				// The target team is the one opposite the client's team: TEAM01 maps to TEAM02 and
				// any other team maps to TEAM01; its shared key power decides whether all enemies
				// are revealed.
				var team = (int)member.Team == (int)BattleTeamDefs.EntryTeam.TEAM01
					? BattleTeamDefs.EntryTeam.TEAM02
					: BattleTeamDefs.EntryTeam.TEAM01;
				var dataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
				var masterKeyPower = dataStores.MasterKeyStore.MasterKeyPower(team);

				for (var playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
				{
					var transform = battlePlayerDataStore.BattlePlayerForUI(playerNumber).Transform;
					gameUIEvent.SetPlayerPositionMiniMap.Invoke(playerNumber, transform, this.cameraTransform);

					var teamMember = this.battleTeamStore.Member(playerNumber);
					var isFriend = this.battleTeamStore.IsFriend(playerNumber);
					bool isCharging = gameMainDataStores.PlayerKeyPowerStore.IsCharging(playerNumber);
					bool isAutoCharging = gameMainDataStores.PlayerKeyPowerStore.IsAutoCharging(playerNumber);
					bool minimapVisible = isFriend;
					if( !isFriend )
					{
						// Enemy visibility so far is true if the enemy is charging, auto-charging,
						// or its team's key power is at least 1000; e.g. a power of 999 and no
						// charging leaves the icon hidden.
						minimapVisible = minimapVisible || isCharging;
						minimapVisible = minimapVisible || isAutoCharging;
						const float TeamKeyPowerThreshold = 1000.0f;
						minimapVisible = minimapVisible || TeamKeyPowerThreshold <= masterKeyPower;
						// Override order: MinimapStore hiding forces false, then a search buff or
						// forced visibility forces true, then the ONI_DISGUISED floor forces true;
						// e.g. a charging enemy that the store hides is shown again only by a
						// search buff, a forced flag or that floor rule.
						if (!gameMainDataStores.MinimapStore.GetPlayerVisible(playerNumber)) {  // スキル、アイテムによる見えなくする処理
							minimapVisible = false;
						}
						if (EnableSearch || gameMainDataStores.MinimapStore.GetForcePlayerVisible(playerNumber)) { // スキル、アイテムによる強制的に見えるようにする処理
							minimapVisible = true;
						}

						if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA) {
							var masterSakasama = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(XrpcDataManager.Instance.UserCustomize.SelectFloorID);
							if (masterSakasama.specialMode == SPECIAL_TYPE.ONI_DISGUISED) {
								minimapVisible = true;
							}
						}
					} else {
						// The same ONI_DISGUISED cutoff as in the HITO branch hides friendly
						// players whose number is at or above the rule value.
						if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA) {
							var masterSakasama = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(XrpcDataManager.Instance.UserCustomize.SelectFloorID);
							if (masterSakasama.specialMode == SPECIAL_TYPE.ONI_DISGUISED) {
								if (masterSakasama.ruleValue[Array.IndexOf(masterSakasama.ruleType, (int)SPECIAL_TYPE.ONI_DISGUISED)] <= playerNumber) {
									minimapVisible = false;
								}
							}
						}
					}
					// Unlike the HITO branch, enableEnemy collects charging from every member in
					// this loop, friends included.
					enableEnemy = enableEnemy || isCharging;
					enableEnemy = enableEnemy || isAutoCharging;
					gameUIEvent.SetPlayerMiniMapIconVisible.Invoke(playerNumber, minimapVisible);
				}
			}
			// With no HITO or ONI match, all three flags stay false, so every charging loop is
			// switched off.
			presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Mine, enableMine);
			presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Friend, enableFriend);
			presenterSE?.PlayCharging(BattlePresenterSE.E_ChargingSE.Enemy, enableEnemy);
		}
	}

	//----------------------------------------------------------------
	public void SetEnv(NetworkingEventHub eh)
	{
		// Must run before GameUIEventReceiver, which uses gameMainDataStores and eventHub straight
		// away.
		eventHub = eh;

		this.gameMasterController = eh.GameMasterController;
		this.gameMainDataStores = eh.GameMasterDataAccessEventHub.GameMainDataStores;
		this.battleTeamStore = eh.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore;
		this.battlePlayerDataStore = eh.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerForUIDataStore;

		// The BGM presenter receives the hub, while the SE presenter is built with no arguments;
		// both are released in Dispose.
		this.presenterSE = new BattlePresenterSE();
		this.presenterBGM = new BattlePresenterBGM(eh);

		this.syncStageObjects = this.gameMainDataStores.SyncStageObjects;
	}

	//----------------------------------------------------------------
	public async Task GameUIEventReceiver(
		GameUIEventReceiver guiER,
		BattleConditionVoiceEventReceiver bcvER )
	{
	    // The UI event object has to exist before the two receivers get it through SetEvent, and
	    // before any store subscription that forwards to it.
	    var uiFrame = GameObject.FindObjectOfType<UIFrame>();
		gameUIEvent = new GameUIEventMlapi(uiFrame);
		this.gameUIEventReceiver = guiER;
		this.gameUIEventReceiver.SetEvent(this.gameUIEvent);
		this.battleConditionVoiceEventReceiver = bcvER;
		this.battleConditionVoiceEventReceiver.SetEvent(this.gameUIEvent);
		this.uiRoleChange = GameObject.FindObjectOfType<RoleChangeUI>();

		// The UI is initialized before the subscriptions below, so events raised from here on
		// reach an initialized UI.
		gameUIEvent.InitializeVoid?.Invoke();

		gameMainDataStores.ChatStore.OnBattleChat += this.onChat;
		gameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger += this.onClientDanger;
		gameMainDataStores.RuleJudgements.ClientDanger.OnTargetNear += this.onTargetNear;
		gameMainDataStores.SkillDataStore.SkillEnki.OnCurse			+= this.onCurseSadako;
		gameMainDataStores.SkillDataStore.SkillEnki.OnCursed		+= this.onCursedSadako;
		gameMainDataStores.SkillDataStore.SkillTsubakiInvide.OnChangeDisplayOmenState += this.onTsubakiSkillOmen;
		gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower += this.onChangePlayerKeyPower;
		gameMainDataStores.SakasamaDataStore.OnChangeRuleStatus += this.onChangeSakasamaRuleStatus;
		eventHub.FollowCameraEventHub.UpdateTransform += this.onCameraUpdateTransform;

		// coInitialize is a coroutine because it yields on asset loads; the TaskCompletionSource
		// lets this async method wait until it calls TrySetResult.
		var initializeCompletion = new TaskCompletionSource<bool>();
		StartCoroutine(this.coInitialize(initializeCompletion));
		await initializeCompletion.Task;

		// Only the server waits for players to warp to their start points, using the same bounded
		// wait as a role swap; clients go straight on to choose the client target.
		if( gameMainDataStores.IsServer )
		{
			var resetWarpCompletion = new TaskCompletionSource<bool>();
			StartCoroutine(this.coWaitResetPlayerRespawn(resetWarpCompletion));
			await ASyncExceptionCatch.Await(resetWarpCompletion.Task);
		}
		gameMainDataStores.BattlePlayerUnitRoot.SetClientTarget();

		// Each role change reported by the UI starts the character-image swap coroutine; the role
		// comes first, and the second argument is not used.
		gameUIEvent.OnChangeRole += (role, _) =>
		{
			this.StartCoroutine(this.OnChangeRole(role));
		};

		// Set last, so Update starts only after initialization, the respawn wait and targeting are
		// done.
		this.initialized = true;
	}

	//================================================================
	private IEnumerator coInitialize(TaskCompletionSource<bool> tcs)
	{
		// A negative entry number falls back to entry 0, so the UI is built from player 0's point
		// of view.
		var clientEntryNumber = battleTeamStore.ClientPlayerEntryNumber;
		if (clientEntryNumber < 0)
		{
			clientEntryNumber = 0;
		}
		var clientTeamMember = battleTeamStore.Member(clientEntryNumber);
		var hideName = XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember();
		var isSelfHito = clientTeamMember.Role == GameConstants.Role.HITO;
		// Friends get the client's own role and enemies get the other role, so roles come from the
		// client's side rather than from each member's stored role.
		for (var playerNumber = 0; playerNumber < battlePlayerDataStore.Friends.Length; ++playerNumber)
		{
			var data = battlePlayerDataStore.Friends[playerNumber];
			gameUIEvent.InitializeCharacters?.Invoke(
				data.UIId,
				data.EntryNumber,
				data.CharacterId,
				data.UIId != 0 && hideName ? "プレーヤー" + (TextMeshProUtility.ConvertFullWidthChar((data.EntryNumber + 1).ToString())) : data.PlayerName,
				data.UIId != 0 && hideName ? MasterDataManager.GetInstance().Shogo.GetShogoData(1) : data.PlayerTitle,
				isSelfHito ? GameConstants.Role.HITO : GameConstants.Role.ONI,
				battleTeamStore.DownRemain );
		}
		for (var playerNumber = 0; playerNumber < battlePlayerDataStore.Enemies.Length; ++playerNumber)
		{
			var data = battlePlayerDataStore.Enemies[playerNumber];
			gameUIEvent.InitializeCharacters?.Invoke(
				data.UIId,
				data.EntryNumber,
				data.CharacterId,
				hideName ? "プレーヤー" + (TextMeshProUtility.ConvertFullWidthChar((data.EntryNumber + 1).ToString())) : data.PlayerName,
				hideName ? MasterDataManager.GetInstance().Shogo.GetShogoData(1) : data.PlayerTitle,
				isSelfHito ? GameConstants.Role.ONI : GameConstants.Role.HITO,
				battleTeamStore.DownRemain );
		}
		var clientBattlePlayer = battlePlayerDataStore.BattlePlayerForUI(clientEntryNumber);
		gameUIEvent.InitializeMyCharacter?.Invoke(clientBattlePlayer.CharacterId);

		var roleChatIdPublic = new List<int>();
		var roleChatIdPrivate = new List<int>();
		var idPublicLog = string.Empty;
		var idPrivateLog = string.Empty;

		var charaID = battlePlayerDataStore.BattlePlayerForUI(clientEntryNumber).CharacterId;
		// Reads eight chat IDs per role for the client's character: the HITO IDs go to the public
		// list and the ONI IDs to the private list, and the space-separated strings are used only
		// in the log line below.
		for (var loop = 0; loop < 8; ++loop)
		{
			var cId_hito = XrpcDataManager.Instance.CharaCustomize.GetChatID(charaID, GameConstants.Role.HITO, loop);
			var cId_oni  = XrpcDataManager.Instance.CharaCustomize.GetChatID(charaID, GameConstants.Role.ONI,  loop);
			idPublicLog += $"{cId_hito} ";
			idPrivateLog += $"{cId_oni} ";
			roleChatIdPublic.Add(cId_hito);
			roleChatIdPrivate.Add(cId_oni);
		}

		var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[clientEntryNumber];
		var uniqueSkill = playerUnit.PlayerSkill.UniqueSkill;
		var commonSkill = playerUnit.PlayerSkill.CommonSkill;
		Debug.Log($"{GetType()} InitializeMyPlayerDetail {uniqueSkill.name}/{uniqueSkill.infoText} {commonSkill.name}/{commonSkill.infoText} g:{idPublicLog} c:{idPrivateLog}");
		this.gameUIEvent.InitializeMyPlayerDetail.Invoke(
			uniqueSkill.skillID,
			commonSkill.skillID,
			uniqueSkill.name,
			commonSkill.name,
			uniqueSkill.infoText,
			commonSkill.infoText,
			roleChatIdPublic,
			roleChatIdPrivate );

		this.gameUIEvent.InitStageStatus.Invoke(
			this.gameMainDataStores.MinimapStore.Size,
			this.gameMainDataStores.MinimapStore.Center);

		foreach (var chargePoint in this.gameMainDataStores.ChargePointStore.ChargePoints)
		{
			this.gameUIEvent.InitChargePointMiniMap.Invoke(chargePoint.Transform);
		}

		// The server-side and client-side time-left events share the same handler, so the timer UI
		// shows whichever value was raised last.
		var timeState = gameMainDataStores.BattleTimerStore;
		timeState.OnServerChangeTimeLeft += this.onChangeTimeLeft;
		timeState.OnClientChangeTimeLeft += this.onChangeTimeLeft;

		this.gameMainDataStores.BattleTeamStore.OnDown += this.onDown;
		this.gameMainDataStores.BattleTeamStore.OnResetDown += this.onResetDown;
		for (var i = 0; i < this.gameMainDataStores.CheckPointStore.CheckPoints.Length; ++i)
		{
			this.gameMainDataStores.CheckPointStore.CheckPoints[i].OnChangeCheckPoint += this.onChangeCheckPoint;
		}
		this.gameMainDataStores.CheckPointStore.OnChangeCheckPointCount += this.onChangeCheckPointCount;

		// Each player's minimap icon is registered with flags for friend and self; self is found
		// by matching the entry number against the client entry used above.
		for (var playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
		{
			var battlePlayer = battlePlayerDataStore.BattlePlayerForUI(playerNumber);
			var transform = battlePlayer.Transform;
			var isFriend = this.battleTeamStore.IsFriend(playerNumber);
			var isSelf = (clientEntryNumber == battlePlayer.EntryNumber);
			gameUIEvent.InitPlayerMiniMap.Invoke(transform, isFriend, isSelf, battlePlayer.CharacterId);
		}

		this.gameMainDataStores.MasterKeyStore.OnChangePower += this.onChangeMasterKey;
		
		this.gameMainDataStores.SkillDataStore.OnChangeSkill += this.onChangeCurrentSkill;
		this.gameMainDataStores.SkillDataStore.OnChangeEnableRole += this.onChangeSkillEnableRole;
		this.gameMainDataStores.SkillDataStore.OnChangeEnough += this.onChangeSkillEnough;
		this.gameMainDataStores.SkillDataStore.OnChangeGauge += this.onChangeSkillGauge;
		this.gameMainDataStores.SkillDataStore.OnPlaySkill += this.onPlaySkill;
		this.gameMainDataStores.BattleBuffEffectStore.OnChangeHideBuff += OnChangeHideBuff;
		this.gameMainDataStores.BattleBuffEffectStore.OnChangeOtherBuff += OnChangeOtherBuff;

		// Sends a "no skill enabled" state for every player; onChangeSkillEnableRole acts only for
		// the client, so this clears the client's skill buttons and the skillEnableRole flag.
		for (var playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
		{
			onChangeSkillEnableRole(playerNumber, false, false);
		}

		this.gameMainDataStores.ItemDataStore.OnPlayerUpdateItem += onPlayerGetItem;

		var playerUnit2 = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(clientEntryNumber);
		var role = playerUnit2.TeamMember.Role;
		var character = playerUnit2.CharaId;

		// The two sprite sets load one after another, and each yield waits for its load before the
		// next begins; both must exist before RebuildCharacterImage runs.
		this.hitoCharacterAssets = ContentsAssetLoader.LoadCharaImageDataset(character, ContentsAssetLoader.CharaSpriteVariation.Normal);
		yield return this.hitoCharacterAssets;
		this.oniCharacterAssets = ContentsAssetLoader.LoadCharaImageDataset(character, ContentsAssetLoader.CharaSpriteVariation.Oni);
		yield return this.oniCharacterAssets;

		// The HITO set is applied first, and RebuildCharacterImage then replaces it with the set
		// that matches the client's actual role.
		if (characterView)
		{
			characterView.SetDataset(this.hitoCharacterAssets.resource);
		}
		RebuildCharacterImage(role);

		var masterCharaOthers = MasterDataManager.GetInstance().CharaOthers;
		// For every player, the ONI and HITO customization IDs are looked up in master data, and a
		// special effect is sent only when an entry is found; a missing ID adds nothing.
		for (int playerNumber = 0; playerNumber < battleTeamStore.Members.Length; ++playerNumber)
		{
			var teamMember = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(playerNumber);
			var teamRole   = teamMember.TeamMember.Role;

			var matchingState = gameMainDataStores.MatchingStore;
			var customizeData = matchingState.Players[playerNumber].PlayerData.Customize;

			var idOniOthers = masterCharaOthers.FindById(customizeData.idOniOthers);
			if (idOniOthers != null)
			{
				gameUIEvent.OnPlayerSpecialEffect(playerNumber, GameConstants.Role.ONI, idOniOthers.effect, idOniOthers.effectParam);
			}

			var idHitoOthers = masterCharaOthers.FindById(customizeData.idHitoOthers);
			if (idHitoOthers != null)
			{
				gameUIEvent.OnPlayerSpecialEffect(playerNumber, GameConstants.Role.HITO, idHitoOthers.effect, idHitoOthers.effectParam);
			}
		}

		// The wipe-out and completing tcs come last, so GameUIEventReceiver goes on only after
		// assets and effects are in place.
		WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.BATTLE_START_CRYWOLF);
	
		tcs.TrySetResult(true);
	}

	//----------------------------------------------------------------
	private IEnumerator coWaitChangeRole(GameConstants.Role nextRole, TaskCompletionSource<bool> tcs)
	{
		Debug.Log($"{GetType()} enter coWaitChangeRole:{battleTeamStore.DownRemain}");

		var cameraHvBase = FindObjectOfType<CameraHVBase>();
        if (cameraHvBase != null)
        {
            cameraHvBase.IsControllableByPlayer = false;
        }

		var retry = 0;
		var bts = gameMainDataStores.BattleTeamStore;
		var entryNumber = bts.ClientPlayerEntryNumber;
		// A negative entry number falls back to entry 0, the same fallback used elsewhere for a
		// machine with no player entry.
		if(entryNumber < 0)
		{
			entryNumber = 0;
		}
		yield return new WaitWhile(() => {
			++retry;
			if(retry > 60)
			{
				Debug.LogError($"{GetType()} coWaitChangeRole retry max");
				return false;
			}
			return nextRole != bts.Members[entryNumber].Role;
		});
		tcs.TrySetResult(true);
		Debug.Log($"{GetType()} leave coWaitChangeRole:{battleTeamStore.DownRemain}");
	}

	//----------------------------------------------------------------
	private IEnumerator coWaitResetDownRemain(TaskCompletionSource<bool> tcs)
	{
		Debug.Log($"{GetType()} enter coWaitResetDownRemain:{battleTeamStore.DownRemain}");

		var cameraHvBase = FindObjectOfType<CameraHVBase>();
        if (cameraHvBase != null)
        {
            cameraHvBase.IsControllableByPlayer = false;
        }

		var retry = 0;
		yield return new WaitWhile(() => {
            ++retry;
			if(retry > 300)
			{
                Debug.LogWarning($"{GetType()} coWaitResetDownRemain retry max");
				return false;
			}
			return !battleTeamStore.IsDownCountMax();
		});
		tcs.TrySetResult(true);
		Debug.Log($"{GetType()} leave coWaitResetDownRemain:{battleTeamStore.DownRemain}");
	}

	//----------------------------------------------------------------
	private IEnumerator coWaitResetPlayerRespawn(TaskCompletionSource<bool> tcs)
	{
		Debug.Log($"{GetType()} enter coWaitResetPlayerRespawn");

		var retry = 0;
		yield return new WaitWhile(() => {
            ++retry;
			if( retry > 300 )
			{
                Debug.LogWarning($"{GetType()} coWaitResetPlayerRespawn retry max");
				return false;
			}
			return !this.gameMainDataStores.BattlePlayerUnitRoot.CheckWarpStartPoint();
		});
		tcs.TrySetResult(true);
		Debug.Log($"{GetType()} leave coWaitResetPlayerRespawn");
	}

	//----------------------------------------------------------------
	// ロール入れ替え演出開始直後に処理
	public async Task OnChangeRoleShutterClose(GameConstants.Role teamRole)
	{
		Debug.Log($"{GetType()} enter OnChangeRoleShutterClose");
		// Roles other than HITO and ONI send no start event, but the BGM and the wait below still
		// run.
		switch (teamRole)
		{
		case GameConstants.Role.HITO:
			gameUIEvent.OnChangeRoleStart.Invoke(GameConstants.Role.HITO);
			break;
		case GameConstants.Role.ONI:
			gameUIEvent.OnChangeRoleStart.Invoke(GameConstants.Role.ONI);
			break;
		}

		presenterBGM.EnterRoleChange();
		// The wait is 195 frames at 60 fps computed in whole milliseconds: 1000 * 195 / 60 = 3250
		// ms.
		const int baseMotionFrame = 195;
		await Task.Delay(1000 * baseMotionFrame / 60/*フレーム*/);
		Debug.Log($"{GetType()} leave OnChangeRoleShutterClose");
	}

	//----------------------------------------------------------------
	// ロール入れ替え演出と同期してデータのロールを入れ替え
	public async Task SwapRole(GameConstants.Role teamRole, bool isServer)
	{
		// Only the server swaps the team roles; every machine then waits for the synced roles to
		// reach the requested value.
		if (isServer)
		{
			this.gameMasterController.UseCase.ServerSwapTeamRole();
		}

		// The steps must stay in this order: role change seen, down count reset, respawn confirmed
		// on the server, client target chosen, UI told, movie waited for, camera reset, stage
		// objects switched; each wait lets the next step read fresh data.
		var waitChangeRoleCompletion = new TaskCompletionSource<bool>();
		StartCoroutine(coWaitChangeRole(teamRole, waitChangeRoleCompletion));
		await ASyncExceptionCatch.Await(waitChangeRoleCompletion.Task);

		var waitResetDownRemain = new TaskCompletionSource<bool>();
		StartCoroutine(coWaitResetDownRemain(waitResetDownRemain));
		await ASyncExceptionCatch.Await(waitResetDownRemain.Task);

		if( isServer )
		{
			var waitPlayerSpawn = new TaskCompletionSource<bool>();
			StartCoroutine(this.coWaitResetPlayerRespawn(waitPlayerSpawn));
			await ASyncExceptionCatch.Await(waitPlayerSpawn.Task);
		}
		gameMainDataStores.BattlePlayerUnitRoot.SetClientTarget();
		
		// Reports the new role with the down count that is now reset; the UI's OnChangeRole
		// handler added in GameUIEventReceiver then starts the character-image swap.
		switch (teamRole)
		{
		case GameConstants.Role.HITO:
			this.gameUIEvent.OnChangeRole.Invoke(
				GameConstants.Role.HITO,
				this.battleTeamStore.DownRemain);
			break;
		case GameConstants.Role.ONI:
			this.gameUIEvent.OnChangeRole.Invoke(
				GameConstants.Role.ONI,
				this.battleTeamStore.DownRemain);
			break;
		}

		await ASyncExceptionCatch.Await(this.RoleChangeMovieWait());

		var cameraResetter = FindObjectOfType<NetworkingSyncPlayerCharacterPresenter>();
		if (cameraResetter != null)
		{
			cameraResetter.OnCameraLookForwardReset();
		}

		this.syncStageObjects.Change(teamRole);
	}

	/// <summary>
	/// Polls the role-change movie every 16 ms until it reports finished, and stops with an error
	/// log once more than 10 seconds of game time have passed; a missing RoleChangeUI makes it
	/// return at once.
	/// </summary>
	public async Task RoleChangeMovieWait()
	{
		var timeStamp = Time.time;
		while ((this.uiRoleChange != null) && !this.uiRoleChange.isMovieFinish)
		{
			await Task.Delay(16);
			if (Time.time - timeStamp > 10)
			{
				Debug.LogError($"{GetType()} RoleChangeMovieWait timeout");
				break;
			}
		}
	}

	/// <summary>
	/// Plays the ready cue, waits at least 1.0 s of game time, plays the go cue and releases the
	/// client player, then waits another 0.5 s, so callers resume about 1.5 s after the ready cue.
	/// </summary>
	public async Task OnChangeRoleShutterOpenWait(GameConstants.Role teamRole)
	{
		this.presenterSE.PlayReady();
		this.gameUIEvent.OnRoleChangeStartReady.Invoke(teamRole);
		var timeStamp = Time.time;
		while ((Time.time - timeStamp) < 1.0f)
		{
		    await Task.Delay(10);
		}
		this.presenterSE.PlayGo();
		this.gameUIEvent.OnRoleChangeStartGo.Invoke(teamRole);

		var clientEntryNumber = this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		// A machine without a player entry gets the UI and sound cues but has no unit to release.
		if (clientEntryNumber >= 0)
		{
			var playerUnit = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(clientEntryNumber);
			playerUnit.Player.RequestRoleGo();
		}
		timeStamp = Time.time;
		while ((Time.time - timeStamp) < 0.5f)
		{
		    await Task.Delay(10);
		}
	}

	public void OnChangeRoleShutterOpen(GameConstants.Role teamRole)
	{
		Debug.Log($"{GetType()} enter OnChangeRoleShutterOpen : {teamRole}");
		switch (teamRole)
		{
		case GameConstants.Role.HITO:
			this.gameUIEvent.OnChangeRoleEnd.Invoke(GameConstants.Role.HITO);
			break;
		case GameConstants.Role.ONI:
			this.gameUIEvent.OnChangeRoleEnd.Invoke(GameConstants.Role.ONI);
			break;
		}
		
		// The BGM needs to know whether the key power of the team the client now works with is
		// full: a HITO client checks its own team, and an ONI client checks the opposite team.
		bool isFull = false;
		if (teamRole == GameConstants.Role.HITO)
		{
			var dataStores = gameMainDataStores;
			// This indexes by the client entry directly, with no fallback for a negative entry
			// number.
			var team = battleTeamStore.Member(battleTeamStore.ClientPlayerEntryNumber).Team;
			isFull = isFull || dataStores.MasterKeyStore.IsFull(team);
		}
		else
		{
			var dataStores = gameMainDataStores;
			var team = battleTeamStore.Member(battleTeamStore.ClientPlayerEntryNumber).Team == BattleTeamDefs.EntryTeam.TEAM01
				? BattleTeamDefs.EntryTeam.TEAM02
				: BattleTeamDefs.EntryTeam.TEAM01;
			isFull = isFull || dataStores.MasterKeyStore.IsFull(team);
		}
		presenterBGM.LeaveRoleChange( isFull );
		Debug.Log($"{GetType()} leave OnChangeRoleShutterOpen : {teamRole}");
	}

	/// <summary>
	/// Ends a role swap by giving camera control back to the player and, for an ONI client, showing
	/// the target arrow again.
	/// </summary>
	public void OnChangeRoleFinished(GameConstants.Role teamRole)
	{
		this.gameUIEvent.OnChangeRoleFinished.Invoke(teamRole);
		var cameraHvBase = FindObjectOfType<CameraHVBase>();
        if (cameraHvBase != null)
        {
            cameraHvBase.IsControllableByPlayer = true;
        }
		this.ShowTargetArrow();
	}

	/// <summary>
	/// Shows the timed arrow only when the client unit exists and its member is ONI; a HITO client
	/// or no client unit does nothing.
	/// </summary>
	public void ShowTargetArrow()
	{
		var clientPlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
		if( clientPlayerUnit != null )
		{
			var mine = battleTeamStore.Member(clientPlayerUnit.EntryNumber);
			if (mine.Role == GameConstants.Role.ONI)
			{
				clientPlayerUnit.Player.ShowTargetArrow(BattlePresenter.SHOW_ARROW_TIME);
			}
		}
	}

	//================================================================
	private void onChangeMasterKey(IMasterKeyStore iMKS)
	{
		// The score UI always receives the client's team first; e.g. a TEAM02 client with powers
		// A=300 and B=500 gets (500, 300). A negative entry number sends nothing.
		if (battleTeamStore.ClientPlayerEntryNumber >= 0)
		{
			var clientTeam = battleTeamStore.Members[battleTeamStore.ClientPlayerEntryNumber];
			var teamKeyPowerA = iMKS.MasterKeyPower(BattleTeamDefs.EntryTeam.TEAM01);
			var teamKeyPowerB = iMKS.MasterKeyPower(BattleTeamDefs.EntryTeam.TEAM02);
			if ((int)clientTeam.Team == (int)BattleTeamDefs.EntryTeam.TEAM01)
			{
				gameUIEvent.OnScoreChange.Invoke(teamKeyPowerA, teamKeyPowerB);
			}
			else
			{
				gameUIEvent.OnScoreChange.Invoke(teamKeyPowerB, teamKeyPowerA);
			}
		}
	}

	//----------------------------------------------------------------
	private void onChangePlayerKeyPower(int entryNumber, int oldPower, int newPower)
	{
		// Only the new value is sent on; the old power is not used.
		gameUIEvent.OnKeyPowerChangePlayer?.Invoke(entryNumber, newPower);
	}

	//----------------------------------------------------------------
	private void onChangeSakasamaRuleStatus(int type,float rate,ISakasamaDataStore.RULE_STATUS status)
	{
		CallbackUtil.InvokeSafety(gameUIEvent.OnChangeSakasamaRuleStatus, type, rate ,status );
	}

	//----------------------------------------------------------------
	private void onChangeTimeLeft(int val)
	{
		gameUIEvent.OnTimerChange.Invoke(val);
	}

	// 脱出できるようになった演出の開始に際して処理
	public void OnChangeEscapePossible(bool possible)
	{
		var clientEntryNumber = battleTeamStore.ClientPlayerEntryNumber;
		if (possible && clientEntryNumber >= 0)
		{
			var member = battleTeamStore.Member(clientEntryNumber);
			gameUIEvent.OnFeverEnable?.Invoke(member.Role);
			presenterSE.EscapePossible(member.Role);
		}

		if (clientEntryNumber >= 0)
		{
			this.presenterBGM.EscapePossible(possible);
		}

		this.UpdateArrowAtEscapeGate(possible);
	}

	/// <summary>
	/// Goes over HITO units only: the client's own unit gets a floating arrow to the escape button
	/// when possible is true, and every other HITO unit, or all of them when it is false, has its
	/// arrow removed; ONI units are left unchanged.
	/// </summary>
	public void UpdateArrowAtEscapeGate(bool possible)
	{
		var playerUnits = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
		foreach (var playerUnit in playerUnits)
		{
			if (this.battleTeamStore.Member(playerUnit.EntryNumber).Role == GameConstants.Role.HITO)
			{
				if (possible && playerUnit.EntryNumber == this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
				{
					var escapeGateTransform = this.gameMainDataStores.EscapeButtonStore.EscapeButton.Transform;
					playerUnit.Player.ShowArrow(escapeGateTransform, PlayerCharaEffects.ArrowDisplayType.FLOAT);
				}
				else
				{
					playerUnit.Player.DisableArrow();
				}
			}
		}
	}

	//----------------------------------------------------------------
	// 各要素が開始に際して処理

	// スタートコール
	public void OnGameStartDemo()
	{
		WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.BATTLE_START_CRYWOLF_POSITION);

		string stageName;
		// A "GameStage" prefix is nine characters long, so Substring(9) drops exactly that prefix:
		// "GameStageForest" becomes "Forest"; other names pass through unchanged.
		if (this.gameMainDataStores.SyncStageObjects.StageName.StartsWith("GameStage"))
		{
			stageName = this.gameMainDataStores.SyncStageObjects.StageName.Substring(9);
		}
		else
		{
			stageName = this.gameMainDataStores.SyncStageObjects.StageName;
		}
		this.gameUIEvent.PlayStageName?.Invoke(stageName);

		var clientEntryNumber = this.battleTeamStore.ClientPlayerEntryNumber;
		if (clientEntryNumber >= 0)
		{
			var clientRole = battleTeamStore.Member(clientEntryNumber).Role;
			presenterBGM.PlayIntroBGM( clientRole );
		}

		// The camera reset is called without a null check, so a
		// NetworkingSyncPlayerCharacterPresenter must be in the scene when the start demo runs.
		var cameraResetter = FindObjectOfType<NetworkingSyncPlayerCharacterPresenter>();
		var cameraHvBase = FindObjectOfType<CameraHVBase>();
        if (cameraHvBase != null)
        {
            cameraHvBase.IsControllableByPlayer = false;
        }
		cameraResetter.OnCameraLookForwardReset();
	}

	public void OnGameStartDemoEnterUI()
	{
		var entryNumber = battleTeamStore.ClientPlayerEntryNumber;
		if (entryNumber < 0)
		{
			entryNumber = 0; // view 屋
		}
		// The appear sound follows the role of entry 0 when there is no client player entry.
		var role = this.battleTeamStore.Member(entryNumber).Role;
		this.presenterSE.PlayAppear(role);
		gameUIEvent.OnUiEnter?.Invoke();
	}

	public void OnGameStartReady()
	{
		this.presenterSE.PlayReady();
		this.gameUIEvent.OnGameStartReady.Invoke();

		var clientEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		if (clientEntryNumber < 0)
		{
			clientEntryNumber = 0;
		}
		var playerUnit = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(clientEntryNumber);
		playerUnit.Player.RequestReady();
	}

	/// <summary>
	/// Async void: callers cannot await it. The BGM starts 400 ms after the go cue, and player
	/// release and camera control happen at once.
	/// </summary>
	public async void OnGameStartGo()
	{
		this.gameUIEvent.OnGameStartGo.Invoke();
		this.presenterSE.PlayGo();

		var clientEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		if (clientEntryNumber < 0)
		{
			clientEntryNumber = 0;
		}
		var playerUnit = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(clientEntryNumber);
		playerUnit.Player.RequestGo();

		var cameraHvBase = FindObjectOfType<CameraHVBase>();
        if (cameraHvBase != null)
        {
            cameraHvBase.IsControllableByPlayer = true;
        }
		this.ShowTargetArrow();

		await Task.Delay(400);
		this.presenterBGM.Play();
	}
	
	public void OnIntoOverTime()
	{
		CallbackUtil.InvokeSafety( gameUIEvent.OnIntoOverTime );
	}

	public void OnIntoSuddenDeath()
	{
		CallbackUtil.InvokeSafety( gameUIEvent.OnIntoSuddenDeath );
	}

	public void OnBattleWin()
	{
		this.presenterBGM.GoalWin();
	}

	public void OnBattleLose()
	{
		this.presenterBGM.GoalLose();
	}

	public void OnBattleDraw()
	{
	}

	public void OnGoalCutScene(GameConstants.WINTYPE wt, int charaID)
	{
		gameUIEvent.OnGoalCutScene.Invoke(wt);
		this.presenterSE.PlayGoal(charaID);
	}
	
	/// <summary>
	/// All audio is stopped first, then the outcome music plays; a WINTYPE outside WIN, LOSE and
	/// DRAW plays no music but still reaches the UI.
	/// </summary>
	public void OnGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE st)
	{
		UJKAudio.StopAll(0.5f);
		switch (wt)
		{
		case GameConstants.WINTYPE.WIN:
			this.presenterBGM.Win();
			break;
		case GameConstants.WINTYPE.LOSE:
			this.presenterBGM.Lose();
			break;
		case GameConstants.WINTYPE.DRAW:
			this.presenterBGM.Draw();
			break;
		}
		gameUIEvent.OnGameEnd.Invoke(wt, st);
	}

	//================================================================
	private void onDown(int killerEntryNumber, int targetEntryNumber, int downRemain)
	{
		Debug.Log($"{GetType()} OnDown K:{killerEntryNumber}->{this.gameUIEvent.GetPlayerInfoId(killerEntryNumber)} T:{targetEntryNumber}->{this.gameUIEvent.GetPlayerInfoId(targetEntryNumber)}");
		// With no client player entry, nothing beyond the log is shown or played.
		if (0 > this.battleTeamStore.ClientPlayerEntryNumber)
		{
			return;
		}

		bool isTargetFriend = this.battleTeamStore.IsFriend(targetEntryNumber);

		this.gameUIEvent.OnDownPlayer?.Invoke(targetEntryNumber, killerEntryNumber, downRemain);
		this.presenterSE.Down(isTargetFriend);

		// Target is checked before killer, so if the client is both, only the client-down UI is
		// shown.
		if (battlePlayerDataStore.ClientEntryNumber == targetEntryNumber)
		{
			this.gameUIEvent.OnDown.Invoke(downRemain);
		}
		else if (battlePlayerDataStore.ClientEntryNumber == killerEntryNumber )
		{
			var targetBp = battlePlayerDataStore.BattlePlayerForUI(targetEntryNumber);
			this.gameUIEvent.OnGekihaOwn.Invoke(targetBp.CharacterId, targetBp.PlayerName, downRemain);
			// The killer here is the client, so it is the client's own unit whose arrow is removed
			// after a successful down.
			var targetPlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(killerEntryNumber);
			targetPlayerUnit.Player.DisableArrow();
		}
		else
		{
			var killerBp = battlePlayerDataStore.BattlePlayerForUI(killerEntryNumber);
			var targetBp = battlePlayerDataStore.BattlePlayerForUI(targetEntryNumber);
			this.gameUIEvent.OnGekihaOther.Invoke(
				isTargetFriend,
				targetEntryNumber,
				targetBp.CharacterId,
				targetBp.PlayerName,
				killerEntryNumber,
				killerBp.CharacterId,
				killerBp.PlayerName,
				downRemain);
		}

		var entryNumber = this.battleTeamStore.ClientPlayerEntryNumber;
		var clientMember = this.battleTeamStore.Member(entryNumber);
		var playerUnit = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
		// The remaining-down SE and BGM are keyed on the client's character and role, so they fire
		// even when the down concerns other players.
		if (playerUnit != null)
		{
			this.presenterSE.Remain(playerUnit.CharaId, clientMember.Role, downRemain);
			this.presenterBGM.Remain(clientMember.Role, downRemain);
		}

		// ネットワークの遅延対策の暫定対応CBT対策として
		if(this.gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.PlayTimerOverTimeStart ||
		   this.gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.PlayTimerOverTime	)
		{
			// Once no downs remain during over time, the UI is told the client member's next role
			// for the failed over-time display.
			if (downRemain == 0)
			{
				this.gameUIEvent.OnFailedOverTime.Invoke(this.gameMainDataStores.BattleTeamStore.Members[this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].NextRole);
			}
		}
	}

	//----------------------------------------------------------------
	private void onResetDown(int entryNumber)
	{
		gameUIEvent.OnResetDownPlayer?.Invoke(entryNumber);
	}

	//----------------------------------------------------------------
	private void onChat(int entryNumber, int chatId)
	{
		// When the team store is missing, it is fetched again from the hub; if it or the UI event
		// is still missing, the chat is dropped.
		if (battleTeamStore == null)
		{
			battleTeamStore = eventHub?.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore;
			if(battleTeamStore == null || gameUIEvent == null )
			{
				return;
			}
		}

		Debug.Log($"{GetType()} onChat en:{entryNumber} cId:{chatId} fri:{battleTeamStore.IsFriend(entryNumber)}");

		// Only the client's own chats and those of friends are shown; with no client player entry,
		// no chat is shown.
		if (0 <= battleTeamStore.ClientPlayerEntryNumber)
		{
			// 自分と、味方のみ表示
			if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
			{
				gameUIEvent.OnChatReceived?.Invoke(entryNumber, chatId);
			}
			else if (battleTeamStore.IsFriend(entryNumber))
			{
				gameUIEvent.OnChatReceived?.Invoke(entryNumber, chatId);
			}
		}
	}

	//----------------------------------------------------------------
	private void onChangeCheckPoint(ICheckPoint checkPoint)
	{
	}

	/// <summary>
	/// The count always updates the check point UI, and the balloon plays only when isUp is true,
	/// so a drop in count shows no balloon.
	/// </summary>
	private void onChangeCheckPointCount(int playerNumber, int count, bool isUp)
	{
		this.gameUIEvent.OnCheckPointChanged.Invoke(playerNumber, count);
		if (isUp)
		{
			gameUIEvent.PlayCheckPointBalloon.Invoke(playerNumber);
		}
	}

	//----------------------------------------------------------------
	private void onCameraUpdateTransform(Transform camTrans)
	{
		this.cameraTransform = camTrans;
	}

	//----------------------------------------------------------------
	private void onClientDanger(bool enabled)
	{
		if (enabled)
		{
			this.presenterSE.PlayDanger();
		}

		gameUIEvent.OnDanger?.Invoke(enabled);
		this.presenterBGM.Danger( enabled );
	}
	
	/// <summary>
	/// Same pattern as onClientDanger: the sound plays only on enable, and the UI and BGM receive
	/// both states.
	/// </summary>
	private void onTargetNear(bool enabled)
	{
		if (enabled)
		{
			this.presenterSE.PlayTargetNear();
		}

		gameUIEvent.OnTargetNear?.Invoke(enabled);
		this.presenterBGM.TargetNear( enabled );
	}

	//----------------------------------------------------------------
	private void onPlaySkill(int entryNumber, int skillID)
	{
		gameUIEvent.OnSkillActivate?.Invoke(entryNumber);
		var isEnemy = battleTeamStore.IsEnemy(entryNumber);
		var isHito = battleTeamStore.Member(entryNumber).Role == GameConstants.Role.HITO;
		var bp = battlePlayerDataStore.BattlePlayerForUI(entryNumber);
		var nameText = 
			entryNumber != battleTeamStore.ClientPlayerEntryNumber && XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember() 
			? "プレーヤー" + (TextMeshProUtility.ConvertFullWidthChar((entryNumber + 1).ToString())) 
			: bp.PlayerName;
		gameUIEvent.PlaySkillCutIn.Invoke(
			entryNumber,
			nameText, 
			bp.CharacterId,
			isHito,
			isEnemy,
			skillID);

		presenterSE.PlaySkill();
	}

	//----------------------------------------------------------------
	private void onChangeCurrentSkill(int entryNumber, GameConstants.Skill selected)
	{
		if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			gameUIEvent.OnSkillChange?.Invoke(selected);
		}
	}

	//----------------------------------------------------------------
	private void onChangeSkillEnableRole(int entryNumber, bool uniqueSkill, bool commonSkill)
	{
		if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			gameUIEvent.SetSkillEnable?.Invoke(uniqueSkill, commonSkill);
			this.skillEnableRole = (uniqueSkill | commonSkill);
		}
	}

	//----------------------------------------------------------------
	private void onChangeSkillEnough(int entryNumber, bool uniqueSkill, bool commonSkill)
	{
		if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			gameUIEvent.SetSkillEnough?.Invoke(uniqueSkill, commonSkill);
		}
	}

	//----------------------------------------------------------------
	private void onChangeSkillGauge(int entryNumber, float g1Max100, float g2Max100, bool maxTrigger)
	{
		if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			gameUIEvent.SetSkillGauge?.Invoke(g1Max100, g2Max100);
			this.skillGaugeMax = maxTrigger;

			this.skillMaxSe();
		}
	}

	//----------------------------------------------------------------
	private void OnChangeHideBuff(
		BattleBuffConstants.BuffSource source,
		BattleBuffConstants.EffectHideType type,
		int entryNumber,
		float val)
	{
		if (type == BattleBuffConstants.EffectHideType.FORCE_VISUAL)
		{
			if (battleTeamStore.ClientPlayerEntryNumber == entryNumber)
			{
				switch (source)
				{
					case BattleBuffConstants.BuffSource.ABILITY:
						this.enableAbilitySearch = val > 0.0f;
						break;

					case BattleBuffConstants.BuffSource.SKILL:
						this.enableSkillSearch = val > 0.0f;
						break;
				}
			}
		}
	}

	//----------------------------------------------------------------
	private void OnChangeOtherBuff(
		BattleBuffConstants.BuffSource source,
		BattleBuffConstants.EffectOtherType type,
		int entryNumber,
		float val)
	{
		if (type == BattleBuffConstants.EffectOtherType.BIG_FOV)
		{
			var cameraControl = FindObjectOfType<NetworkingSyncPlayerCharacterPresenter>();
			if (cameraControl == null)
			{
				return;
			}

			if (battleTeamStore.ClientPlayerEntryNumber == entryNumber && source == BattleBuffConstants.BuffSource.SKILL)
			{
				cameraControl.ZoomOutCamera(val > 0.0f);
			}
		}
	}
	//----------------------------------------------------------------
	private void skillMaxSe()
	{
		if (this.skillEnableRole && this.skillGaugeMax)
		{
			this.presenterSE.PlaySkillGaugeMax();
		}
	}

	//----------------------------------------------------------------
	private void onCurseSadako(int actEntryNumber, bool isActivate)
	{
		this.presenterBGM.CursedSadako(actEntryNumber, isActivate);
	}

	//----------------------------------------------------------------
	Coroutine coroutineCursedSadako = null;
	/// <summary>
	/// The BGM is told for any target, while the screen effect starts and stops only when the
	/// client is the target; a repeated activation while a coroutine exists does not start a second
	/// one.
	/// </summary>
	private void onCursedSadako(int actorEntryNumber, int targetEntryNumber, bool isActivate)
	{
		Debug.Log($"{GetType()} aEN:{targetEntryNumber} act:{isActivate}");
		this.presenterBGM.CursedSadako(targetEntryNumber, isActivate);

		if (battleTeamStore.ClientPlayerEntryNumber == targetEntryNumber)
		{
			if (isActivate)
			{
				if (coroutineCursedSadako == null)
				{
					coroutineCursedSadako = StartCoroutine(coCursedSadako());
				}
			}
			else
			{
				if (coroutineCursedSadako != null)
				{
					// The coroutine is not stopped here; clearing the handle lets it leave its
					// loop at the next check and send the end event.
					coroutineCursedSadako = null;
				}
			}
		}
	}

	//----------------------------------------------------------------
	private IEnumerator coCursedSadako()
	{
		yield return new WaitForSeconds(2.0f);
		this.gameUIEvent.OnStartSadakoEffect.Invoke();
		while (coroutineCursedSadako != null)
		{
			yield return new WaitForEndOfFrame();
			var rate = gameMainDataStores.SkillDataStore.SkillEnki.GetRate(battleTeamStore.ClientPlayerEntryNumber);
			this.gameUIEvent.SetSadakoEffectAlpha.Invoke(rate);
		}
		this.gameUIEvent.OnEndSadakoEffect.Invoke();
	}

	//----------------------------------------------------------------
	private void onTsubakiSkillOmen(int targetEntryNumber, bool enable)
	{
		if (battleTeamStore.ClientPlayerEntryNumber == targetEntryNumber)
		{
			if (enable)
			{
				gameUIEvent.OnStartInfoPressButton?.Invoke(GameConstants.SkillType.INVIDE);
			}
			else
			{
				gameUIEvent.OnEndInfoPressButton?.Invoke(GameConstants.SkillType.INVIDE);
			}
		}
	}

	//----------------------------------------------------------------
	private void onPlayerGetItem(int entryNumber, int itemId)
	{
		this.gameUIEvent.OnPlayerGetItem?.Invoke(entryNumber, itemId);
	}

	//----------------------------------------------------------------
	private IEnumerator OnChangeRole(GameConstants.Role selfRole)
	{
		if (characterViewEffect)
		{
			// 切替前にキャラクターを非表示にするエフェクトを実行
			characterViewEffect.Play("chara_change");
			// 非表示明けが切替タイミングになるように待機
			yield return new WaitUntil(
				() => characterViewEffect.GetCurrentAnimatorStateInfo(0).IsName("chara_in")
			);
		}

		RebuildCharacterImage(selfRole);
	}

	//----------------------------------------------------------------
	private void RebuildCharacterImage(GameConstants.Role selfRole)
	{
		if (characterView)
		{
			switch (selfRole)
			{
				case GameConstants.Role.HITO:
				{
					characterView.SetDataset(this.hitoCharacterAssets.resource);
					break;
				}

				case GameConstants.Role.ONI:
				{
					characterView.SetDataset(this.oniCharacterAssets.resource);
					break;
				}
			}
		}
	}
}
