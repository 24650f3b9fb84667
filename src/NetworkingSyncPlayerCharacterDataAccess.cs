/*
 * Loads the player unit root prefab once the game data stores finish setup, and gives each matched
 * player's unit its input, result and use-case objects. It then drives per-player character model
 * loads and copies unit state between server and client world snapshots. ActionStart has to run
 * first, because it stores the event hub, entity and stores and subscribes to the setup, dispose
 * and match-fix events. The setup coroutine sets _setuped last, and until then every per-frame,
 * snapshot and role entry point that checks it does nothing. ServerChangeCustomize bumps an
 * entry's loadCount, and coLoad records the count it loaded in charaLoadComplete, so
 * CompleteFlag's bitmask marks entries whose latest requested model is in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Win10Act.Log;
using static ChaseGame.GameConstants;
using UnityEngine.ResourceManagement.AsyncOperations;
using ChaseMaster;

public class NetworkingSyncPlayerCharacterDataAccess : MonoBehaviour, IDataAccessNetworkingSyncPlayerCharacter
{
	/// <summary>
	/// Addressable prefab of the player unit root, loaded and instantiated by
	/// coGameMainDataStoresSetup.
	/// </summary>
	[SerializeField]
	private AssetReferenceGameObject FPlayerUnitRootAssetRef = default;
	private IGameMainDataStores gameMainDataStores;
	private IBattlePlayerUnitRoot battlePlayerUnitRoot;

	public IBattlePlayerUnitRoot BattlePlayerUnitRoot {
		get { return battlePlayerUnitRoot; }
	}

	private bool _setuped = false;
	private NetworkingEventHub eventHub;
	private NetworkingSyncPlayerCharacterEntity networkingSyncPlayerCharacterEntity;
	/// <summary>
	/// Per-entry network-fed inputs; ActionStart re-creates this array at the battle entry count.
	/// </summary>
	private IChaseBattleNetInput[] inputs = Enumerable.Range(0, MaxPlayerNum).Select(_ => (IChaseBattleNetInput)new NetworkingSyncPlayerInput()).ToArray();
	private readonly ChaseGame.CompositeDisposable m_composite = new ChaseGame.CompositeDisposable();
	/// <summary>
	/// One running coLoad per entry; a slot must be null for loadCharaModel to start another load.
	/// </summary>
	private Coroutine[] charaLoadCoroutines = new Coroutine[MaxPlayerNum];
	/// <summary>
	/// The loadCount value each entry's last finished load was started with; it stays 0 until a
	/// load finishes.
	/// </summary>
	private int[] charaLoadComplete = new int[MaxPlayerNum];
	/// <summary>
	/// Bumped per customize change; an entry's load is pending while this differs from
	/// charaLoadComplete.
	/// </summary>
	private int[] loadCount = new int[MaxPlayerNum];
	/// <summary>
	/// Set once the matching store reports a fixed match, and passed to ChangeModelType when
	/// clients apply snapshots.
	/// </summary>
	bool matchMakeFix = false;
	/// <summary>
	/// Kept so OnDestroy can release the loaded prefab.
	/// </summary>
	private ContentsAssetLoadOperator<GameObject> battlePlayerUnitRootAop = null;

	private void Awake()
	{
	}
	/// <summary>
	/// The fields stored here are read by the setup coroutine, and the OnSetup handler is only
	/// attached here, so setup never runs without this call.
	/// </summary>
	public void ActionStart( NetworkingEventHub eh, NetworkingSyncPlayerCharacterEntity entity ) {
		// Presenter 直接参照は、NetworkingEventHub からで部
		this.eventHub = eh;
		this.networkingSyncPlayerCharacterEntity = entity;
		gameMainDataStores = entity.gameMainDataStores;
		// All per-entry arrays are rebuilt at this size, so entry numbers index them from 0 to
		// count - 1.
		int count = Define.BATTLE_MAX_ENTRY_NUMBER;
		inputs = new IChaseBattleNetInput[count];
		for (int i = 0; i < count; i++) { inputs[i] = new NetworkingSyncPlayerInput(); }
		charaLoadCoroutines = new Coroutine[count];
		charaLoadComplete = new int[count];
		loadCount = new int[count];
		gameMainDataStores.MatchingStore.OnMatchMakeFix += onMatchMakeFix;
		
		gameMainDataStores.OnSetup += ongameMainDataStoresSetup;
		gameMainDataStores.OnDispose += ongameMainDataStoresDispose;
	}

	private void onMatchMakeFix(int matchId, string stageId, int humanCount, Role roleA, Role roleB)
	{
		Debug.Log( $"{this.GetType()} onMatchMakeFix matchId:{matchId} stageId:{stageId} humanCount:{humanCount} roleA:{roleA} roleB:{roleB}");
		matchMakeFix = true;
	}
	private void ongameMainDataStoresSetup()
	{
		StartCoroutine(coGameMainDataStoresSetup());
	}

	/// <summary>
	/// Unsubscribes and drops the store reference; the null check makes a second call (OnDisable,
	/// then Dispose) do nothing.
	/// </summary>
	private void ongameMainDataStoresDispose()
	{
		if (gameMainDataStores != null)
		{
			if (gameMainDataStores.MatchingStore != null)
			{
				gameMainDataStores.MatchingStore.OnMatchMakeFix -= onMatchMakeFix;
			}
			gameMainDataStores.OnSetup -= ongameMainDataStoresSetup;
			gameMainDataStores.OnDispose -= ongameMainDataStoresDispose;
			gameMainDataStores = null;
		}
	}

	public void Dispose() => OnDisable();
	private void OnDisable()
	{
		ongameMainDataStoresDispose();
	}
	/// <summary>
	/// Releases the prefab handle only if setup got as far as starting the load.
	/// </summary>
	private void OnDestroy()
	{
		if (battlePlayerUnitRootAop != null)
		{
			battlePlayerUnitRootAop.Release();
		}
	}

	/// <summary>
	/// Waits for the prefab, instantiates it and runs the root's own store setup, then publishes
	/// the root to the stores, wires one unit per matched player and raises OnSetUpped.
	/// </summary>
	IEnumerator coGameMainDataStoresSetup() {
		{
			ContentsAssetLoader loader = ContentsAssetLoader.Instance;
			battlePlayerUnitRootAop = loader.Load<GameObject>(FPlayerUnitRootAssetRef);
			yield return battlePlayerUnitRootAop;

			GameObject fPlayerUnitRootObject = UnityEngine.Object.Instantiate<GameObject>(battlePlayerUnitRootAop.Asset);

			// Strips Unity's "(Clone)" suffix so the instance keeps the prefab's name.
			fPlayerUnitRootObject.name = fPlayerUnitRootObject.name.Replace("(Clone)","");
			battlePlayerUnitRoot = fPlayerUnitRootObject.GetComponent<BattlePlayerUnitRoot>();
			yield return battlePlayerUnitRoot.CoGameMainDataStoreSetup(gameMainDataStores);
			// Published only after the root's own setup coroutine has finished.
			gameMainDataStores.BattlePlayerUnitRoot = battlePlayerUnitRoot;
		}
		int numberPlayers = gameMainDataStores.MatchingStore.Players.Length;

		for (int i = 0; i < numberPlayers; i++)
		{
			var playerData = gameMainDataStores.MatchingStore.Players[i].PlayerData;
			// Slots without player data get no use cases or results.
			if (playerData == null)
			{
				continue;
			}
			// The index in MatchingStore.Players is the entry number, and it selects both the unit
			// and its input object.
			int entryNumber = i;
			int charaId = playerData.CharaId;

			// リソースロードなし、CharaId 情報の更新
			setupUnit(eventHub, networkingSyncPlayerCharacterEntity, entryNumber, charaId);
		}
		if (this.OnSetUpped != null) {
			Debug.Log("===ZX=== 222" );
			this.OnSetUpped.Invoke();
			Debug.Log("===ZX=== 333" );
		}

		// Set last, so callbacks gated on it never see units that are not yet wired.
		this._setuped = true;
	}

	/// <summary>
	/// Wires one unit without loading resources: its entry's network input, a sync use case with
	/// silent audio (loadCharaModel swaps it later), fresh result objects, and per-entry use cases
	/// built from the data stores.
	/// </summary>
	void setupUnit(NetworkingEventHub eh, NetworkingSyncPlayerCharacterEntity entity, int entryNumber, int charaId) {
		IBattlePlayerUnit battlePlayerUnit = battlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

		GameObject gameObject = battlePlayerUnit.GameObject;
		Rigidbody rigidbody = battlePlayerUnit.Rigidbody;
		ChaseCharacterBody chasePlayerziaCharacterBody = battlePlayerUnit.ChaseCharaBody;
		BattlePlayerUnitEffects effects = battlePlayerUnit.Effect;

		// 入力インターフェイス
		IChaseBattleNetInput inputInterface = inputs[entryNumber];

		// 単純なクラス
		var localPlayer = new NetworkingSyncPlayerCharacterBattlePlayerUnitUseCase(battlePlayerUnit) // プレイヤー初期値, ゲーム開始初期値
		{
			ChaseBattleInput = inputInterface,
			Audio = new ChasePlayerAudioNop(),
		};
		// Result is read by ServerCollectWorldSnapshot; ResultApply receives snapshot state in
		// OnClientApplyWorldSnapshot.
		BattlePlayerUnitResult result = new BattlePlayerUnitResult(); // リザルト初期値, ゲーム開始初期値
		BattlePlayerUnitResult resultApply = new BattlePlayerUnitResult(); // リザルト初期値, ゲーム開始初期値

		battlePlayerUnit.SyncUseCase = localPlayer;
		battlePlayerUnit.Result = result;
		battlePlayerUnit.ResultApply = resultApply;

		battlePlayerUnit.GameMainDataStores = entity.gameMainDataStores;

		battlePlayerUnit.SpeedRate = new PlayerSpeedRate(entryNumber, entity.gameMainDataStores.RuleJudgements);
		battlePlayerUnit.Dash = new PlayerDash(entryNumber, entity.gameMainDataStores.RuleJudgements.DashGauge);

		battlePlayerUnit.PlayerItem = new PlayerItemUseCase(entryNumber, gameMainDataStores);
		battlePlayerUnit.PlayerSkill = new PlayerSkillUseCase(entryNumber, entity.gameMainDataStores);
		
		// The lambda reads the use case's input on each call, so a later SetCpuInput swap is seen.
		battlePlayerUnit.PlayerSkill006 = new PlayerSkill006(() => battlePlayerUnit.SyncUseCase.ChaseBattleInput, entity.gameMainDataStores);
		battlePlayerUnit.PlayerAbility = new PlayerAbilityUseCase(entryNumber, entity.gameMainDataStores);

		battlePlayerUnit.KeyPowerCharge = new PlayerKeyPowerChargeUseCase(entryNumber, entity.gameMainDataStores);
		
		battlePlayerUnit.RunDistance = new BattlePlayerUnitRunDistance();
	}

	/// <summary>
	/// For each snapshot slot with player data, starts coLoad when a load is pending, the character
	/// id is nonzero and no load is running. Example: loadCount[2]=1, charaLoadComplete[2]=0,
	/// charaId 5 starts coLoad(2, unit, 1). MatchingStore.Players must have at least as many
	/// entries as ws.Players.
	/// </summary>
	private void loadCharaModel(NetworkingGameMasterWorldSnapshot ws) {
		int clientEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		// キャラ情報
		// 通信上のデータ構造 NetworkingGameMasterWorldSnapshot の PlayerEntity とは無関係か
		for (int i = 0;i < ws.Players.Length;i++) {
			IMatchingPlayerDataStore.IMatchingPlayerData playerData = gameMainDataStores.MatchingStore.Players[i].PlayerData;
			if( null == playerData )
				continue;
			IBattlePlayerUnit battlePlayerUnit = battlePlayerUnitRoot.BattlePlayerUnit(i);
			int charaId = playerData.CharaId;

			if( charaLoadComplete[i] != loadCount[i] && charaId != 0 && charaLoadCoroutines[i] == null ) {
				Debug.Log($"{this.GetType()} loadCharaModel: cEN:{clientEntryNumber} en:{i} cId:{charaId}");
				// Audio is swapped only once the client entry is known: self audio for the local
				// entry, positional audio on the unit's object for the others.
				if (clientEntryNumber >= 0)
				{
					if (clientEntryNumber == i)
					{
						ChasePlayerAudioSelfPlayer audio = new ChasePlayerAudioSelfPlayer();
						// Each entry gets its own slot, PLAYER1 offset by the entry number.
						audio.slot = UJKAudio.SLOT.PLAYER1 + i;
						audio.charaId = charaId;
						battlePlayerUnit.SyncUseCase.ChangeAudio(audio);
					}
					else
					{
						ChasePlayerAudioOtherPlayer audio = new ChasePlayerAudioOtherPlayer();
						audio.slot = UJKAudio.SLOT.PLAYER1 + i;
						audio.charaId = charaId;
						audio.target = battlePlayerUnit.GameObject;
						battlePlayerUnit.SyncUseCase.ChangeAudio(audio);
					}
				}
				charaLoadCoroutines[i] = StartCoroutine(coLoad(i, battlePlayerUnit, loadCount[i]));
			}
		}
	}

	/// <summary>
	/// Waits for the loader, drops any previous ChasePlayer, requests the customized model and the
	/// battle voice, then builds the new player and picks its model type from the team role.
	/// </summary>
	IEnumerator coLoad(int entryNumber, IBattlePlayerUnit unit, int lc) {
		CharacterLoader loader = CharacterLoader.CreateInstance(null);
		yield return loader.CoWaitForReady();

		var receiver = new CallbackReceiver<CharacterModels>();

		var mds = this.gameMainDataStores.MatchingStore;

		IMatchingPlayerDataStore.IMatchingPlayerData playerData = this.gameMainDataStores.MatchingStore.Players[entryNumber].PlayerData;
		CharacterModelCustomize customize = playerData.Customize;
		int charaId = playerData.CharaId;

		// The old player is reset and disposed before loading, so the unit never holds two
		// players.
		if (unit.Player != null) {
			unit.Player.ResetState();
			unit.Player.Dispose();
			unit.Player = null;
		}
		// カスタマイズロード WEBリクエスト
		loader.LoadAsync( (CharacterSlot)entryNumber, charaId, customize, receiver.Callback);
		yield return receiver;

		// VOXロード
		var isVoxLoadFinish = false;
		UJKAudio.LoadBattleVox(charaId,() => { isVoxLoadFinish = true; });
		yield return new WaitUntil(() => isVoxLoadFinish);

		unit.CharaId = charaId;
		ChasePlayer player = new ChasePlayer( unit );
		unit.Player = player;
		unit.Player.Setup(
			charaId,
			unit.SyncUseCase,
			unit.Effect,
			receiver.result,
			unit.Item);
		
		// Ties the player's disposal to m_composite.
		ChaseGame.CompositeDisposableSupport.BindTo( (IDisposable) player, m_composite); // 開放通知先は次で行う

		// A chaser gets the chaser model; a human or any other role gets the runner model.
		var model = this.gameMainDataStores.BattleTeamStore.Member(entryNumber).Role switch
		{
			Role.CHASER => BattlePlayerUnitDefines.ModelType.CHASER,
			Role.HUMAN => BattlePlayerUnitDefines.ModelType.RUNNER,
			_ => BattlePlayerUnitDefines.ModelType.RUNNER,
		};
		unit.ChangeModelType(model, true, true);
		if (this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
		{
			// Raised only for the local client's entry.
			if (OnLoadedMyCharaModel != null) CallbackUtil.InvokeSafety(OnLoadedMyCharaModel);
		}

		// モデルを持っているかどうかのフラグ
		// この AND が ForceSync を実行して初めて NetworkingGameMasterWorldSnapshotProvider.ServerCollectWorldSnapshot 側の処理が始まる
		charaLoadComplete[entryNumber] = lc;
		int completeFlag = CompleteFlag();
		Debug.Log("loadCharaModel finish en:" + entryNumber + " completeFlag:" + completeFlag.ToString("x"));
		// Cleared so loadCharaModel may start this entry's next load.
		charaLoadCoroutines[entryNumber] = null;
		if (OnLoadedCharaModelStatus != null) CallbackUtil.InvokeSafety(OnLoadedCharaModelStatus, completeFlag);
	}


	/// <summary>
	/// Bit j is set when entry j has finished a load that matches its current loadCount. Example:
	/// charaLoadComplete {1,0,2} with loadCount {1,1,3} gives 0x1. Entries with no finished load
	/// stay unset.
	/// </summary>
	int CompleteFlag() {
		int completeFlag = 0;
		for (int j = 0; j < charaLoadComplete.Length; j++) {
			if (charaLoadComplete[j] != 0 && charaLoadComplete[j] == loadCount[j]) {
				completeFlag |= 1 << j;
			}
		}
		return completeFlag;
	}

	public void GetTarget(int entryNumber, out GameObject target)
	{
		IBattlePlayerUnit battlePlayerUnit = battlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

		target = battlePlayerUnit.GameObject;
	}

	/// <summary>
	/// Updates that entry's network input for the phase. On the server, it forwards the unit's
	/// current input (which may be a CPU input set by SetCpuInput) to shutter, skill and item
	/// logic.
	/// </summary>
	public void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput input, GameMainPhaseDefine.Phase phase, bool isServer) {
		if (_setuped)
		{
			inputs[entryNumber].netInputUpdate(input, phase);
			var newInput = battlePlayerUnitRoot.BattlePlayerUnits[entryNumber].SyncUseCase.ChaseBattleInput;
			if (isServer)
			{
				gameMainDataStores.ShutterStore.OnServerInputUpdate(entryNumber, newInput);
				gameMainDataStores.SkillDataStore.OnServerInputUpdate(entryNumber, newInput);
				battlePlayerUnitRoot.BattlePlayerUnits[entryNumber].PlayerItem?.ServerInputUpdate(newInput);
			}
		}
	}
	public void OnPlayerFixedUpdate(bool isServer)
	{
		if (_setuped)
		{
			battlePlayerUnitRoot.OnFixedUpdate(isServer);
		}
	}

	public void OnCutScene (bool enabled) {
		if (_setuped)
		{
			battlePlayerUnitRoot.CutScene(enabled);
		}
	}
	public void SpringBoneFrees(bool enabled)
	{
		if (_setuped)
		{
			battlePlayerUnitRoot.SpringBoneFrees(enabled);
		}
	}

	
	// いるかな。PC の場合
	public void SetCpuInput(int entryNumber, IChaseBattleNetInput cpuInput) {
		Debug.Log($"{GetType()} enter en:{entryNumber} [{inputs.Length}] [{cpuInput}]");
		if (cpuInput == null)
		{
			battlePlayerUnitRoot.BattlePlayerUnits[entryNumber].SyncUseCase.ChaseBattleInput = inputs[entryNumber];
		}
		else
		{
			battlePlayerUnitRoot.BattlePlayerUnits[entryNumber].SyncUseCase.ChaseBattleInput = cpuInput;
		}
		Debug.Log($"{GetType()} leave en:{entryNumber} [{inputs.Length}] [{cpuInput}]");
	}

	/// <summary>
	/// Copies each unit that has a player and a result into the matching snapshot entry, and marks
	/// the entry enabled.
	/// </summary>
	public void ServerCollectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		if (_setuped)
		{
			for (int i = 0; i < ws.Players.Length; i++)
			{
				IBattlePlayerUnit playerUnit = battlePlayerUnitRoot.BattlePlayerUnit(i);
				// Only the units set up for a matched player (setupUnit) carry a result.
				if (playerUnit.Player != null && playerUnit.Result != null)
				{
					Rigidbody rigidbody = playerUnit.Rigidbody;
					BattlePlayerUnitResult result = playerUnit.Result;

					NetworkingGameMasterWorldSnapshotPlayerEntity entity = ws.Players[i];
					
					// StateNumber is overwritten below, so this compares with the value the entity
					// held on entry. A state change takes velocity and yaw from the result;
					// otherwise they come from the rigidbody.
					if (entity.StateNumber != 0 && result.stateNumber != entity.StateNumber)
					{
						// ブールフラグから設定させていただきます
						entity.Velocity = result.velocity;
						entity.RotationY = result.rotation.eulerAngles.y;
					}
					else
					{
						entity.Velocity = rigidbody.velocity;
						entity.RotationY = rigidbody.rotation.eulerAngles.y;
					}

					entity.run = result.run;
					entity.StateNumber = result.stateNumber;
					entity.StateSequenceNumber = result.stateSequenceNumber;
					entity.EmoteId = result.emoteId;
					entity.Height = result.height;
					entity.IsPhysicsInvalid = result.IsPhysicsInvalid;
					entity.Position = rigidbody.position;
					entity.Enabled = true;
					// Keeps the sent position in the result as well.
					result.AppliedPosition = entity.Position;

					entity.ModelType = playerUnit.ModelType;

					entity.RunDistance = playerUnit.RunDistance.Distance;
					entity.WarpCount = playerUnit.RunDistance.WarpCount;
				}
			}
		}
	}
	/// <summary>
	/// After collection, the server starts any pending model loads.
	/// </summary>
	public void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		if (!this._setuped)
			return;

		if (charaLoadCoroutines != null)
		{
			// NetworkingGameMasterWorldSnapshotProvider.changeCharacterCollect と同じ
			loadCharaModel(ws);
		}
	}

	/// <summary>
	/// Clients start pending model loads, then apply each enabled entity's model type, state into
	/// ResultApply, and run distance.
	/// </summary>
	public void OnClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		if (_setuped)
		{
			// NetworkingGameMasterWorldSnapshotProvider.changeCharacterApply と同じ
			if (charaLoadCoroutines != null)
			{
				loadCharaModel(ws);
			}

			// キャラ共通情報:後からくる位置情報
			for (int i = 0; i < ws.Players.Length; i++)
			{
				NetworkingGameMasterWorldSnapshotPlayerEntity entity = ws.Players[i];
				if (entity.Enabled)
				{
					IBattlePlayerUnit playerUnit = battlePlayerUnitRoot.BattlePlayerUnit(i);

					playerUnit.ChangeModelType(entity.ModelType, matchMakeFix, false);

					Rigidbody rigidbody = playerUnit.Rigidbody;

					BattlePlayerUnitResult result = playerUnit.ResultApply;
					if (result != null)
					{
						// Only yaw travels in the snapshot, so the rotation is rebuilt around Y.
						Quaternion rot = Quaternion.Euler(0, entity.RotationY, 0);
						result.SetUpdateResult(
							entity.StateNumber,
							entity.StateSequenceNumber,
							entity.EmoteId,
							entity.Velocity,
							rot,
							entity.run,
							entity.Height,
							entity.IsPhysicsInvalid);
						result.AppliedPosition = entity.Position;
					}

					var runDistance = playerUnit.RunDistance;
					if (runDistance != null)
					{
						runDistance.Distance = entity.RunDistance;
						runDistance.WarpCount = entity.WarpCount;
					}
				}
			}
		}
	}
	public void ServerChangeTeamRole(BattleTeamStore bts) {
		if (_setuped)
		{
			battlePlayerUnitRoot.ServerChangeTeamRole(bts);
		}
	}
	public void ServerChangeLobbyRole(int entryNumber, Role role) {
		if (_setuped)
		{
			battlePlayerUnitRoot.ServerChangeLobbyRole(entryNumber, role);
		}
	}
	/// <summary>
	/// Marks the entry's model as out of date and reports the new mask. Example:
	/// charaLoadComplete[1]=loadCount[1]=1 sets bit 1; after the bump loadCount[1]=2 and bit 1
	/// clears until the next load finishes. Before setup, the count is not bumped but the mask is
	/// still reported.
	/// </summary>
	public void ServerChangeCustomize(int entryNumber) {
		if (_setuped)
		{
			loadCount[entryNumber]++;
		}

		int completeFlag = CompleteFlag();
		Debug.Log("ServerChangeCustomize en:" + entryNumber + " completeFlag:" + completeFlag);
		if (OnLoadedCharaModelStatus != null) CallbackUtil.InvokeSafety(OnLoadedCharaModelStatus, completeFlag);
	}

	public Action OnSetUpped { get; set; }
	public Action<int> OnLoadedCharaModelStatus { get; set; }
	public Action OnLoadedMyCharaModel { get; set; }

	/// <summary>デバッグ用の強制対戦場所集合</summary>
	public void DebugEveryoneGetTogether()
	{
		if ((gameMainDataStores.PhaseStore.Phase != GameMainPhaseDefine.Phase.Lobby) &&
			(gameMainDataStores.PhaseStore.Phase != GameMainPhaseDefine.Phase.MatchMakingZero) &&
			(gameMainDataStores.PhaseStore.Phase != GameMainPhaseDefine.Phase.MatchMakingEnd))
		{
			return;
		}

		// 開始前にマッチメイク位置に移動
		var matchMakePos = GameObject.FindObjectOfType<MatchmakingResultPositions>();
		var battlePlayer = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerForUIDataStore;
		var clientEntryNumeber = battlePlayer.ClientEntryNumber;
		if (clientEntryNumeber < 0)
		{
			clientEntryNumeber = 0;
		}
		var battlePlayerUnitRoot = eventHub.NetworkingSyncPlayerCharacterDataAccess.BattlePlayerUnitRoot;
		Debug.Log($"{this.GetType()} your:{matchMakePos.YourPositionTransform.position}");
		battlePlayerUnitRoot.WarpToMatchMakePosition(clientEntryNumeber, matchMakePos.YourPositionTransform);
		foreach (var p in battlePlayer.Friends)
		{
			var t = matchMakePos.FriendsPositionTransformList[p.UIId];
			battlePlayerUnitRoot.WarpToMatchMakePosition(p.EntryNumber, t);
		}
		foreach (var p in battlePlayer.Enemies)
		{
			// Enemy UI ids follow the friends, so subtracting the friend count gives the list
			// index; with 2 friends, UIId 3 maps to 1.
			var id = p.UIId - battlePlayer.Friends.Length;
			var t = matchMakePos.EnemyesPositionTransformList[id];
			battlePlayerUnitRoot.WarpToMatchMakePosition(p.EntryNumber, t);
		}
	}
}
