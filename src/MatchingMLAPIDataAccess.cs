/*
 * Runs the network side of the matchmaking lobby for both server and client. Client commands
 * (heartbeat, next phase, customize, role change, emote, stage name) are written into pooled MLAPI
 * buffers. The server decodes them in onServerRecvStream and sends customize, heartbeat, stage and
 * emote data back to all clients, which decode them in onClientRecvStream. Both sides share
 * six-slot arrays of per-entry customize data and status, the received stage name and the two
 * first roles. InjectionInterfaces must run before any other member, and Dispose undoes its
 * subscriptions. The class also bridges stage, sound effect, BGM and customize-scene loading
 * coroutines to async tasks, and builds CPU players from master data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ChaseGame;
using ChaseGame.Customize;
using ChaseGame.System;
using ChaseGame.Title;
using ChaseGame.UserData;
using static MatchingMlapiEntityDefines;
using UECK;
using UECK.NWGIN;
using UJK.Utilities;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MLAPI;
using MLAPI.Serialization.Pooled;
using UnityEngine.ResourceManagement.ResourceProviders;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


/// <summary>
/// Which branches run depends on the netDataAccess flags (IsHost, IsServer, IsClient, IsSingle)
/// read at call time, so one instance serves whichever network role the process has.
/// </summary>
public class MatchingMLAPIDataAccess : MonoBehaviour, IDataAccessMatchingMLAPI, IDisposable
{
	private NetworkingModulesControlEvent netControlEvent;
	private IDataAccessNetworkingModules netDataAccess;
	private NetworkingModulesPresenterEvent netPresenEvent;

	private NetworkingEventHub eventHub;

	private IInputNetworkingGameMaster gmUseCase;
	private IDataAccessNetworkingGameMaster gmDataAccess;
	private IOutputNetworkingGameMaster gmPresenter;

	/// <summary>
	/// Gates the server's CUSTOMIZE and EMOTE handling and the client's HEARTBEAT, CUSTOMIZE and
	/// EMOTE handling; until SetPresenterReady is called those payloads are still read but
	/// discarded, so the stream stays aligned.
	/// </summary>
	private bool _presenterReady;
	private bool _isSkipDemo;
	/// <summary>
	/// Incremented once per NEXT_PHASE command from any client; nothing in this class resets it.
	/// </summary>
	private int _serverRecvNextPhaseCount;
	/// <summary>
	/// Two entries set through applyFirstRoles; ClientFirstRole indexes it with the integer value
	/// of the client's team.
	/// </summary>
	private GameConstants.Role[] _firstRoles;

	private MatchmakingResultPositions resultPositions;
	private BattleMainCamera battleMainCamera;

	/// <summary>
	/// Six slots indexed by entry number; a CharaId of 0 means nothing has been received for that
	/// slot yet.
	/// </summary>
	private NetCommandPlayerCustomData[] _customizeDatas;
	private CustomizeStatus[] _customizeStatus;
	/// <summary>
	/// Counts this client's own customize changes and is sent with every CUSTOMIZE; the server
	/// stores it as that slot's revision and echoes it in heartbeats, so a mismatch makes the
	/// client resend. Being a ushort it wraps to 0 after 65535.
	/// </summary>
	private ushort changeCount;
	private Scene customizeDataUpdateScene;
	private Scene customizeUiScene;
	private CustomizeEventHub customizeEventHub;
	private bool isServerCustomizeFix;
	private bool isCustomizeFix;
	private bool isCustomizeOpen;
	private Action<bool> CustomizeCallback;
	private bool isModelLoaded;
	/// <summary>
	/// Empty means no stage has been decided yet; coLoadStage, coLoadSfx and the client heartbeat
	/// all test its length.
	/// </summary>
	private string _recvStageName = String.Empty;
	/// <summary>
	/// Bit i set means slot i's customize has not yet been confirmed on this client; starting at
	/// Int32.MaxValue leaves all 31 low bits set, so IsAllApplyed stays false until a heartbeat
	/// clears them.
	/// </summary>
	private int _notReachedPlayerFlag = Int32.MaxValue;
    
	public bool IsDemoSkip { get { return _isSkipDemo; } }
	public int ServerRecvNextPhaseCount { get { return _serverRecvNextPhaseCount; } }

	public IInputMatchingMLAPI MatchingUseCase { get; set; }

	IEnumerator Start()
	{
		var charaSpriteMan = CharaSpriteDataManager.Instance;
		yield return new WaitUntil(() => charaSpriteMan.IsLoadComplete);
	}

	/// <summary>
	/// Must be called before any other member: it wires the network and game-master events and
	/// allocates the per-slot arrays that almost every other method indexes.
	/// </summary>
	public void InjectionInterfaces(NetworkingEventHub eh,
		NetworkingModulesControlEvent nmce, IDataAccessNetworkingModules nmda, NetworkingModulesPresenterEvent nmpe)
	{
		eventHub = eh;
		// This handler removes itself on first call and only then subscribes to team-role and chat
		// events, so those handlers start after the player's own model is loaded.
		eventHub.NetworkingSyncPlayerCharacterDataAccess.OnLoadedMyCharaModel += onOnLoadedMyCharaModel;

		gmUseCase = eventHub.GameMasterController.UseCase;
		gmDataAccess = eventHub.GameMasterDataAccessEventHub;
		gmDataAccess.ServerCollectWorldSnapshot += collectWorldSnapshot;
		gmPresenter = eventHub.GameMasterPresenterEventHub;
		gmPresenter.OnServerCollectedWorldSnapshot += collectedWorldSnapshot;
		gmPresenter.OnClientApplyWorldSnapshot += applyWorldSnapshot;

		netControlEvent = nmce;
		netDataAccess = nmda;
		netPresenEvent = nmpe;
		// The server receive handler is registered through an add method rather than an event, and
		// Dispose removes it the same way.
		netPresenEvent.AddServerRecvStream(onServerRecvStream);
		netPresenEvent.OnClientRecvStream += onClientRecvStream;

		_firstRoles = new GameConstants.Role[2];

		// Both arrays hold six objects that are created once and then changed in place; network
		// reads overwrite their fields instead of replacing them.
		_customizeDatas = new NetCommandPlayerCustomData[6];
		for (int i = 0; i < _customizeDatas.Length; i++)
		{
			_customizeDatas[i] = new NetCommandPlayerCustomData();
		}
		_customizeStatus = new CustomizeStatus[6];
		for (int i = 0; i < _customizeStatus.Length; i++)
		{
			// Revision 0 means "nothing received": ServerSendToClientPlayerCustom skips such
			// slots, and the client heartbeat handler marks them as not reached.
			_customizeStatus[i] = new CustomizeStatus()
			{
				revision = 0,
				fix = false,
				loaded = false,
			};
		}
	}

	/// <summary>
	/// Each reference is released only if set, so a second call is harmless. The team and chat
	/// handlers are removed even if onOnLoadedMyCharaModel never ran, which C# treats as a no-op.
	/// gmDataAccess is used for those removals before it is set to null.
	/// </summary>
	public void Dispose()
	{
		Debug.Log($"{GetType()} Disposed");

		if (netControlEvent != null)
		{
			netControlEvent = null;
		}

		if (netDataAccess != null)
		{
			netDataAccess = null;
		}

		if (netPresenEvent != null)
		{
			netPresenEvent.RemoveServerRecvStream(onServerRecvStream);
			netPresenEvent.OnClientRecvStream -= onClientRecvStream;
			netPresenEvent = null;
		}

		if (eventHub != null)
		{
			// Hides the matchmaking result display if a player unit root exists.
			eventHub.NetworkingSyncPlayerCharacterDataAccess.BattlePlayerUnitRoot?.MatchMakeResultShow(false);
			eventHub.NetworkingSyncPlayerCharacterDataAccess.OnLoadedMyCharaModel -= onOnLoadedMyCharaModel;
			gmUseCase = null;
			gmDataAccess.ServerCollectWorldSnapshot -= collectWorldSnapshot;
			gmDataAccess.GameMainDataStores.BattleTeamStore.OnServerChangeLobbyRole -= onLobbyChangeRole;
			gmDataAccess.GameMainDataStores.BattleTeamStore.OnClientApplyRole -= onLobbyChangeRole;
			if (gmDataAccess.GameMainDataStores.ChatStore != null)
			{
				gmDataAccess.GameMainDataStores.ChatStore.OnBattleChat -= onRecvChat;
			}

			gmDataAccess = null;
			gmPresenter.OnServerCollectedWorldSnapshot -= collectedWorldSnapshot;
			gmPresenter.OnClientApplyWorldSnapshot -= applyWorldSnapshot;
			gmPresenter = null;
			eventHub = null;
		}

		if (MatchingUseCase != null)
		{
			MatchingUseCase = null;
		}

		_firstRoles = null;
	} 
	
	/// <summary>
	/// Server side: copies the approval time left into the snapshot, clamping negatives to 0, so -3
	/// becomes 0.
	/// </summary>
	private void collectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		var sec = netDataAccess.ApprovalRemainSec();
		if (sec < 0)
		{
			sec = 0;
		}
		ws.TimeRemain = sec;
	}

	/// <summary>
	/// Forwards the time only after sprite data has loaded, so the lobby UI is not updated before
	/// its images exist.
	/// </summary>
	private void collectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		if (CharaSpriteDataManager.Instance.IsLoadComplete)
		{
			MatchingUseCase.TimeRemain(ws.TimeRemain);
		}
	}

	/// <summary>
	/// The skip-demo flag latches: once true it is never read again from snapshots, and
	/// ClientApplySkipDemo fires only on the false-to-true change.
	/// </summary>
	private void applyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
	{
		if (!_isSkipDemo)
		{
			_isSkipDemo = ws.MatchMake.IsSkipDemo;
			if (_isSkipDemo)
			{
				gmUseCase.ClientApplySkipDemo(_isSkipDemo);
			}
		}
		// Applied on every snapshot; applyFirstRoles logs only when the values actually change.
		applyFirstRoles(ws.MatchMake.FirstRoles[0], ws.MatchMake.FirstRoles[1]);
		
		if (CharaSpriteDataManager.Instance.IsLoadComplete)
		{
			MatchingUseCase.TimeRemain(ws.TimeRemain);
		}
	}

	/// <summary>
	/// Payload order is command byte, own fix flag, model-loaded flag, stage-known flag, six packed
	/// revisions, pad bits; the server's HEARTBEAT case reads the same order, so both must change
	/// together.
	/// </summary>
	public void ClientSendToServerHeartbeat()
	{
        StringBuilder sb = new StringBuilder();
        sb.Append($"{GetType()} ClientSendToServerHeartbeat ");

		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.HEARTBEAT);
				writer.WriteBool(IsCustomizeFix());
	            sb.Append($"IsCustomizeFix:{IsCustomizeFix()} ");
				writer.WriteBool(IsModelLoaded());
	            sb.Append($"IsModelLoaded:{IsModelLoaded()} ");
				// True as soon as any stage name has been stored locally, whether chosen or
				// received.
				bool stageReached = (0 < _recvStageName.Length);
				writer.WriteBool(stageReached);
	            sb.Append($"stageReached:{stageReached} ");
	            sb.Append("rev[");
				// Sends the revision this client holds for every slot, letting the server see
				// which players' data it has applied.
				for (int i = 0; i < _customizeDatas.Length; i++)
				{
					var s = _customizeStatus[i];
					writer.WriteUInt16Packed(s.revision);
	                sb.Append($"{s.revision} ");
	            }
	            sb.Append("]");
				// Pads the bit-packed bools to a byte boundary; the server calls SkipPadBits at
				// the same point.
				writer.WritePadBits();
			}

            // ClientSendStream is optional; with no subscriber the buffer is dropped and nothing
            // is sent.
            netControlEvent.ClientSendStream?.Invoke(buffer);
		}

        Debug.Log(sb.ToString());
    }

	/// <summary>
	/// Only the command byte is sent; the server just counts it in _serverRecvNextPhaseCount.
	/// </summary>
	public void ClientSendToServerNextPhase()
	{
		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				Debug.Log($"{GetType()} send nextPhase");
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.NEXT_PHASE);
			}

			netControlEvent.ClientSendStream?.Invoke(buffer);
		}
	}

	/// <summary>
	/// The counter is increased before the spectator check, so a spectator's count can change even
	/// though nothing is sent. Payload is command byte, the custom data, then changeCount.
	/// </summary>
	public void ClientSendToServerCustomize(bool change)
	{
		if (change)
		{
			changeCount++;
		}
		// A negative entry number means a spectator, which has no slot to send.
		if (gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber < 0)
		{
            //末端はおそらく10未満。観戦者が送っている。
			return;
		}
        // Saves the selected character's data before the fields below are read back from
        // XrpcDataManager.
        CustomizeMain.SaveNewData(XrpcDataManager.Instance.UserCustomize.SelectCharacterID);
		Debug.Log($"{GetType()} ClientSendToServerCustomize enter changeCount:{changeCount}");
        var userCustomize = XrpcDataManager.Instance.UserCustomize;
		var charaId = userCustomize.SelectCharacterID;
		var userPlay = XrpcDataManager.Instance.UserPlay;
		var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
		var uSId = charaCustomize.GetUniqueSkillID(charaId);
        var cSId = charaCustomize.GetSkillID(charaId);
		var uSLevel = XrpcDataManager.Instance.PossessionData.GetSkillLevel(uSId);
		var cSLevel = XrpcDataManager.Instance.PossessionData.GetSkillLevel(cSId);
		var uAId = charaCustomize.GetAbilityID(charaId, 1);
		var cA1Id = charaCustomize.GetAbilityID(charaId, 2);
		var cA2Id = charaCustomize.GetAbilityID(charaId, 3);
		var uALevel = XrpcDataManager.Instance.PossessionData.GetAbilityLevel(uAId);
		var cA1Level = XrpcDataManager.Instance.PossessionData.GetAbilityLevel(cA1Id);
		var cA2Level = XrpcDataManager.Instance.PossessionData.GetAbilityLevel(cA2Id);
		var matchingGroup = MatchingConfig.GetMatchingGroup();

        // AI検証用のログ出力
        Debug.Log(
            $"{GetType()} cSI:{cSId} uSI:{uSId}\n" +
            $"{GetType()} uS:{uSId}/{uSLevel} cS:{cSId}/{cSLevel}\n" +
            $"{GetType()} cA1I:{cA1Id} cA2I:{cA2Id} uAI:{uAId}\n" +
            $"{GetType()} cA1:{cA1Level} cA2:{cA2Level} uA:{uALevel}\n" +
            "MatchingGroup:" + matchingGroup);

		NetCommandPlayerCustomData myData = new NetCommandPlayerCustomData();
		myData.GroupId = matchingGroup;
		myData.MatchingRank = userPlay.MatchingRank;
		// The rank is cast to an index into matchingRankToPower and the contribution average is
		// added, so a table entry of 100 with an average of 12 gives a Power of 112.
		myData.Power = SystemDataManager.Instance.GameConfig.matchingRankToPower[(int)myData.MatchingRank]
					   + userPlay.GetContributePointAverage();
		myData.CharaId = charaId;
		myData.Name = userCustomize.Name;
		myData.HideName = userCustomize.GetHideNameBattleMyself();
		myData.IsHuman = true;	// これは人間しか使わないので、送る必要ない。
		myData.TitleId = charaCustomize.GetShogoID(charaId);
		myData.USkillId = uSId;
		myData.CSkillId = cSId;
		myData.USkillLevel = uSLevel;
		myData.CSkillLevel = cSLevel;
		myData.UAbilityId = uAId;
		myData.CAbility1Id = cA1Id;
		myData.CAbility2Id = cA2Id;
		myData.UAbilityLevel = uALevel;
		myData.CAbility1Level = cA1Level;
		myData.CAbility2Level = cA2Level;
		// Eight chat ids per role: ChaserChatIds come from the Oni role and GetterChatIds from the
		// Hito role.
		for (int i = 0; i < 8; i++)
		{
			myData.ChaserChatIds[i] = charaCustomize.GetChatID(charaId, GameConstants.Role.Oni, i);
			myData.GetterChatIds[i] = charaCustomize.GetChatID(charaId, GameConstants.Role.Hito, i);
		}
		
		myData.Customize = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(charaId);
		// 0 marks a human; CPU slots carry their master-data id here.
		myData.ComId = 0;
		myData.IsBurst = MatchingConfig.GetMatchingMode() == MatchingConfig.MatchingMode.Burst;
		myData.tropyId = XrpcDataManager.Instance.PossessionData.GetTrophyList();

		Debug.Log($"{GetType()} send charaId:{myData.CharaId}");
		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.CUSTOMIZE);
				myData.WriteStream(writer);
				// Written after the data because the server's CUSTOMIZE case reads it right after
				// ReadStream and stores it as the slot revision.
				writer.WriteUInt16Packed(changeCount);
			}

			netControlEvent.ClientSendStream?.Invoke(buffer);
		}

		Debug.Log($"{GetType()} ClientSendToServerCustomize leave");
	}

	/// <summary>
	/// Also wired to the customize UI's ChangeRole event; the server calls ServerChangeLobbyRole
	/// for the sending client's entry number.
	/// </summary>
	public void ClientSendToServerRoleChange()
	{
		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				Debug.Log($"{GetType()} send changeClientRole");
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.CHANGE_ROLE);
			}

			netControlEvent.ClientSendStream?.Invoke(buffer);
		}
	}

	/// <summary>
	/// Layout is command byte, pad bits, then the int32 id; the server skips the pad bits before
	/// reading the id and broadcasts it with the sender's entry number.
	/// </summary>
	public void ClientSendToServerPlayEmote(int idEmote)
	{
		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				Debug.Log($"{GetType()} send emote");
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.EMOTE);
				writer.WritePadBits();
				writer.WriteInt32(idEmote);
			}

			netControlEvent.ClientSendStream?.Invoke(buffer);
		}
	}


	/// <summary>
	/// The caller's array length decides how many slots are copied, so it must hold no more than
	/// the six status slots.
	/// </summary>
	public void GetCustomizeRevision(ushort[] revision)
	{
		for (int i = 0; i < revision.Length; i++)
		{
			revision[i] = _customizeStatus[i].revision;
		}
	}

	/// <summary>
	/// Spectators get no callback. Otherwise master data is loaded and two eight-entry lists of the
	/// selected character's chat ids are passed to completed.
	/// </summary>
	public void GetCustomizeChatIdList(Action<List<int>, List<int>> completed)
	{
		if (gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber < 0)
		{
			return;
		}
		var charaId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
		var charaCustomize = XrpcDataManager.Instance.CharaCustomize;

        MasterDataManager.LoadMasterData();
		
		List<int> oniChatIdList = new List<int>();
		List<int> hitoChatIdList = new List<int>();
		for (int i = 0; i < 8; ++i)
		{
			var hitoChatId = charaCustomize.GetChatID(charaId, GameConstants.Role.Hito, i);
			var oniChatId = charaCustomize.GetChatID(charaId, GameConstants.Role.Oni, i);
			oniChatIdList.Add(hitoChatId);
			hitoChatIdList.Add(oniChatId);
		}
		
		if (completed != null)
		{
			completed(oniChatIdList, hitoChatIdList);
		}
	}

	/// <summary>
	/// The callback is skipped for spectators and whenever the player unit, either skill or the
	/// team member is missing; only a complete set is reported.
	/// </summary>
	public void GetMySkillParam(Action<int, int, string, string, GameConstants.Role> completed)
	{
		int cpEN = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		if (cpEN < 0)
		{
			//末端はおそらく10未満。観戦者が送っている。
			cpEN = 0;
			return;
		}
		
		IBattlePlayerUnit pu = gmDataAccess.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[cpEN];
		if (pu == null || pu.PlayerSkill == null)
		{
			return;
		}
		SkillDataParam uniqueSkill = pu.PlayerSkill.UniqueSkill;
		SkillDataParam commonSkill = pu.PlayerSkill.CommonSkill;
		IBattleTeamMember clM = gmDataAccess.GameMainDataStores.BattleTeamStore.Member(cpEN);
		if (uniqueSkill == null || commonSkill == null || clM == null)
		{
			return;
		}

		if (completed != null)
		{
			completed(uniqueSkill.skillID, commonSkill.skillID, uniqueSkill.name, commonSkill.name, clM.Role);
		}
	}

	/// <summary>
	/// Looks up the unit and matching data for entryNumber and hands them back together with the
	/// two entry numbers.
	/// </summary>
	public void CreateNamePlate(int entryNumber, int clientEntryNumber, IMatchingPlayerDataStore.IMatchingPlayerData pData, Action<IBattlePlayerUnit,int,int, IMatchingPlayerDataStore.IMatchingPlayerData> completed)
	{
		if (completed != null ) { completed(gmDataAccess.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber], entryNumber, clientEntryNumber, gmDataAccess.GameMainDataStores.MatchingStore.Players[entryNumber].PlayerData);}
	}

	/// <summary>
	/// Each coroutine completes its TaskCompletionSource, which turns it into an awaitable step:
	/// stage first, then battle sound effects. Optional verification waits in milliseconds run only
	/// when positive.
	/// </summary>
	public async Task LoadStageEtCetera()
	{
		Debug.Log($"{GetType()} LoadStageEtCetera enter");

		Debug.Log($"{GetType()} coLoadStage start");
		var tcsStage = new TaskCompletionSource<bool>();
		StartCoroutine(coLoadStage(tcsStage));
		await tcsStage.Task;
		Debug.Log($"{GetType()} coLoadStage end");

		var veri = SystemDataManager.Instance.Verification;
		if (veri != null && 0 < veri.loadStageWait1)
		{
			Debug.Log($"wait {veri.loadStageWait1}ms");
			await Task.Delay(veri.loadStageWait1);
		}

		Debug.Log($"{GetType()} tcsLoadAudio start");
		var tcsAudio = new TaskCompletionSource<bool>();
		// coLoadSfx waits for a stage name itself, so it also cannot start loading before the
		// stage step has chosen one.
		StartCoroutine(coLoadSfx(tcsAudio));
		await tcsAudio.Task;
		Debug.Log($"{GetType()} tcsLoadAudio end");
		
		if (veri != null && 0 < veri.loadStageWait2)
		{
			Debug.Log($"wait {veri.loadStageWait2}ms");
			await Task.Delay(veri.loadStageWait2);
		}

		Debug.Log($"{GetType()} LoadStageEtCetera leave");
	}

	/// <summary>
	/// Chooses a stage id by mode: a random floor stage for Sakasama, the practice setting for
	/// Practice, and otherwise the beginner stage or a random stage_data entry depending on the
	/// rank's matching type. The result gets a "GameStage" prefix, so "Shibuya01" becomes
	/// "GameStageShibuya01".
	/// </summary>
	private string ChoiceStageName()
	{
		string stageName;
		if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama)
		{
			int selectTower = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
			var param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(selectTower);
			// The integer Random.Range excludes its upper bound, so the index lies in [0, Count).
			var next = UnityEngine.Random.Range(0, param.stageID.Count);
			stageName = param.stageID[next];
		}
		else if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Practice)
		{
			stageName = PracticeSettings.GetStageID();
		}
		else
		{
			GameConstants.MatchingRank matchingRank;
			// Burst mode uses the burst match rank instead of the player's own rank when picking
			// the matching type.
			if (MatchingConfig.GetMatchingMode() == MatchingConfig.MatchingMode.Burst)
			{
				matchingRank = MatchingConfig.GetBurstMatchRank();
			}
			else
			{
				matchingRank = XrpcDataManager.Instance.UserPlay.MatchingRank;
			}
			if (MatchingConfig.GetMatchingType(matchingRank) == MatchingConfig.MatchingType.Beginner)
			{
				stageName = SystemDataManager.Instance.PlayStage.beginner_stage_id;
			}
			else
			{
				var count = SystemDataManager.Instance.PlayStage.stage_data.Count;
				var rand = Random.Range(0, count);
				stageName = SystemDataManager.Instance.PlayStage.stage_data[rand].stage_id;
			}
		}

		// This check runs for every mode, not just practice: any name missing from the practice
		// stage list is replaced by Shibuya01.
		if (SystemDataManager.Instance.GameConfigPractice != null
			&& !SystemDataManager.Instance.GameConfigPractice.stage.Contains(stageName))
		{
			Debug.LogError("練習モードに存在しないステージなのでデフォルトに変更 " + stageName);
			stageName = "Shibuya01";
		}
		return "GameStage" + stageName;
	}

	/// <summary>
	/// Subscribes to OnSetUpped before loading so the event is not missed while the stage loads.
	/// Local menu host: uses the menu map. Host or single: chooses the stage itself. Dedicated
	/// server: waits for the first client's STAGE_NAME. Client: proposes a name and waits for the
	/// server's broadcast.
	/// </summary>
	private IEnumerator coLoadStage(TaskCompletionSource<bool> tcs)
	{
		Debug.Log($"{GetType()} enter BattlePlayerUnit wait");
		bool syncPlayerCharacterSetUpped = false;
		Action onSetUpped = () =>
		{
			syncPlayerCharacterSetUpped = true;
		};
		eventHub.NetworkingSyncPlayerCharacterDataAccess.OnSetUpped += onSetUpped;

		// Applies when the "-io" argument is absent, the match is a local one and this instance is
		// the menu host.
		if (!CommandLineArgument.IsExists("-io", true) && ModeSelectScene.isLocalMatch && MatchingMLAPI.MenuIsHost)
		{
			if (MatchingMLAPI.menuMapRandom)
			{
				// Picks uniformly from MapNamesSafe, since the upper bound is exclusive.
				_recvStageName = "GameStage" + MatchingMLAPI.MapNamesSafe[Random.Range(0, MatchingMLAPI.MapNamesSafe.Length)];
			}
			else
			{
				_recvStageName = "GameStage" + MatchingMLAPI.mapidstring;
			}
			yield return coSetStage();
		}
		else if (netDataAccess.IsHost || netDataAccess.IsSingle)
		{
			_recvStageName = ChoiceStageName();
			yield return coSetStage();
		}
		else if (netDataAccess.IsServer)
		{
			// Filled by the STAGE_NAME case of onServerRecvStream, where the first name received
			// wins.
			yield return new WaitWhile(() => _recvStageName.Length == 0);
			yield return coSetStage();
		}
		else if (netDataAccess.IsClient)
		{
			var stageName = ChoiceStageName();
			clientSendToServerStageName(stageName);

			// Yields a frame before each check. If the session has become single, the client uses
			// its own proposal instead of waiting for a server reply.
			while (true)
			{
				yield return null;
				if (0 < _recvStageName.Length)
				{
					break;
				}
				if (netDataAccess.IsSingle)
				{
					_recvStageName = stageName;
					break;
				}
			}

			yield return coSetStage();
		}

		// Runs whichever branch was taken, so the task completes only after player characters
		// report set-up.
		yield return new WaitUntil(() => syncPlayerCharacterSetUpped);
		eventHub.NetworkingSyncPlayerCharacterDataAccess.OnSetUpped -= onSetUpped;

		Debug.Log($"{GetType()} leave BattlePlayerUnit wait");
		tcs.TrySetResult(true);
	}

	/// <summary>
	/// Needs _recvStageName to be set. It loads that stage into the scene's NetworkingStage, waits
	/// until it is loaded, then passes the stage and its battle item list to the game master.
	/// </summary>
	private IEnumerator coSetStage()
	{
		Debug.Log($"{GetType()} stageName:{_recvStageName}");
		NetworkingStage netStage = FindObjectOfType<NetworkingStage>();
		netStage.LoadStage(_recvStageName);
		yield return new WaitUntil(() => netStage.IsLoaded);
		List<SystemGameConfigBattleItemData.Data> BIlist = GetCurrentBattleItemList(_recvStageName);
		gmUseCase.SetStage(netStage, BIlist);
	}

	/// <summary>
	/// Waits for a stage name, then loads battle sound effects and completes the task from the load
	/// callback.
	/// </summary>
	private IEnumerator coLoadSfx(TaskCompletionSource<bool> tcs)
	{
		yield return new WaitWhile(() => String.IsNullOrEmpty(_recvStageName));

		bool isLoadedBattleSfx = false;
		UJKAudio.LoadSfx(UJKAudio.SfxKind.Battle, () =>
		{
			Debug.Log("sfx(battle) load finish");
			isLoadedBattleSfx = true;
		});
		yield return new WaitUntil(() => isLoadedBattleSfx);
		tcs.TrySetResult(true);
	}
	
	/// <summary>
	/// Falls back to Shibuya01 when the stage name has no master entry. The last-one track is
	/// BGM_LASTONE1 when no BGM is selected or its id is 101, otherwise the BGM's own lastoneBGM.
	/// </summary>
	public IEnumerator coLoadBGM()
	{
		bool isLoadedBattleBGM = false;
		var stage = MasterDataManager.GetInstance().StageData.FindFullName(_recvStageName);
		if (stage == null)
		{
			Debug.Log("stage master not found " + _recvStageName + ". fallback Shibuya01");
			stage = MasterDataManager.GetInstance().StageData.Find("Shibuya01");
		}
		var bgm = MasterDataManager.GetInstance().Bgm.GetBGMItemData(XrpcDataManager.Instance.UserCustomize.SelectBGM);
		var lastone = bgm == null || bgm.id == 101 ? "BGM_LASTONE1" : bgm.lastoneBGM;
        
		bool isLoadedDefaultBGM = false;
		// The menu BGM must finish starting before the battle set is loaded; the coroutine waits
		// on each callback in turn.
		UJKAudio.PlayMenuBgm("BGM_SELECT1", () => { isLoadedDefaultBGM = true; });
		yield return new WaitUntil(() => isLoadedDefaultBGM);
        
		UJKAudio.LoadBattleBgm(
			new UJKAudio.BattleBgmParameter(
				"BGM_INTRO1_H", "BGM_INTRO1_O",
				stage.hitoBgmLabel, stage.oniBgmLabel, stage.hitoShortBgmLabel,
				"BGM_GOAL_H1", "BGM_GOAL_O1", lastone, "BGM_LASTONE2", "BGM_GOAL_H2", "BGM_GOAL_O2",
				"BGM_WIN1", "BGM_LOSE1", "BGM_DRAW1"),
			() =>
			{
				Debug.Log($"{GetType()} BGM is loaded.");
				isLoadedBattleBGM = true;
			});
		yield return new WaitUntil(() => isLoadedBattleBGM);
	}
	
	/// <summary>
	/// Stores the callback that OpenCustomize and customizeClosed later invoke with whether
	/// matching should be enabled.
	/// </summary>
	public void LoadCustomizeScene(Action completed, Action<bool> matchingEnable)
	{
		CustomizeCallback = matchingEnable;
		StartCoroutine(CoLoadCustomizeScene(completed));
	}

	/// <summary>
	/// Closes an open customize first so the exit path still runs. A scene equal to default(Scene)
	/// was never loaded and is skipped.
	/// </summary>
	public void UnloadCustomize()
	{
		CloseCustomize();
		CustomizeCallback = null;
		if (customizeDataUpdateScene != default(Scene))
		{
			SceneLoader.UnloadSceneAsync(customizeDataUpdateScene);
			customizeDataUpdateScene = default(Scene);
		}
		if (customizeUiScene != default(Scene))
		{
			SceneLoader.UnloadSceneAsync(customizeUiScene);
			customizeUiScene = default(Scene);
		}

		if (customizeEventHub != null
			&& customizeEventHub.UiUpdateEvent != null)
		{
			// Assigning null removes every exit subscriber, including customizeClosed.
			customizeEventHub.UiUpdateEvent.MatchingCustomizeExit = null;
			customizeEventHub.UiUpdateEvent.ChangeRole -= ClientSendToServerRoleChange;
		}
	}
	
	/// <summary>
	/// Loads the data-update scene and then the UI scene additively, then finds the hub by object
	/// name. If the hub is missing it logs and stops without calling completed.
	/// </summary>
	IEnumerator CoLoadCustomizeScene(Action completed)
	{
		ContentsAssetLoadOperator<SceneInstance> dataUpdateOp = SceneLoader.LoadSceneAsync("CustomizeDataUpdate", LoadSceneMode.Additive);
		yield return dataUpdateOp;
		ContentsAssetLoadOperator<SceneInstance> customizeSceneOp = SceneLoader.LoadSceneAsync("CustomizeUI", LoadSceneMode.Additive);
		yield return customizeSceneOp;

		GameObject eventHubObj = GameObject.Find("CustomizeEventHub");
		customizeEventHub = eventHubObj?.GetComponent<CustomizeEventHub>();
		if (customizeEventHub == null)
		{
			Debug.LogError("CustomizeEventHub not found");
			yield break;
		}
		customizeDataUpdateScene = dataUpdateOp.resource.Scene;
		customizeUiScene = customizeSceneOp.resource.Scene;
		
		// Each time the UI becomes visible or hidden, the client's own player unit is told through
		// the null-conditional chain, which does nothing if any link is missing.
		customizeEventHub.UiUpdateEvent.MatchingCustomizeVisible += (bool _visible) =>
		{
			gmDataAccess?.GameMainDataStores?.BattlePlayerUnitRoot?.ClientBattlePlayerUnit()?.Player?.OnCustomize(_visible);
		};

		customizeEventHub.UiUpdateEvent.MatchingCustomizeExit += customizeClosed;
		customizeEventHub.UiUpdateEvent.ChangeRole += ClientSendToServerRoleChange;

		var charaId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

		CustomizeConstants.DisplayRole displayRole;
		// Only Oni maps to the Oni display; Hito and any other role show as Hito.
		switch (gmDataAccess.GameMainDataStores.BattleTeamStore.Member(gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber).Role)
		{
			case GameConstants.Role.Oni:
				displayRole = CustomizeConstants.DisplayRole.Oni;
				break;
            case GameConstants.Role.Hito:
            	displayRole = CustomizeConstants.DisplayRole.Hito;
            	break;
		    default:
		        displayRole = CustomizeConstants.DisplayRole.Hito;
		        break;
		}

		var settingId = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
		// The client's entry number is passed as the setting id, tying the UI instance to this
		// player's slot.
		customizeEventHub
			.UiUpdateEvent.Initialize?.Invoke(settingId, charaId, displayRole,
				XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.UserCustomize, XrpcDataManager.Instance.PossessionData);

		// Loading leaves the screen closed; only OpenCustomize sets the flag to true.
		isCustomizeOpen = false;
		CallbackUtil.InvokeSafety(completed);
	}

	/// <summary>
	/// Disables game input while the screen is open and pushes the current character and stored
	/// data to the UI. The callback gets !isCustomizeOpen, which is false here, so matching is
	/// disabled while customizing.
	/// </summary>
	public void OpenCustomize(string matchingBGM)
	{
		var charaId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
		var charaCustomize = XrpcDataManager.Instance.CharaCustomize;

		CustomizeConstants.DisplayRole displayRole;
		switch (gmDataAccess.GameMainDataStores.BattleTeamStore.Member(gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber).Role)
		{
			case GameConstants.Role.Oni:
				displayRole = CustomizeConstants.DisplayRole.Oni;
				break;
            case GameConstants.Role.Hito:
            	displayRole = CustomizeConstants.DisplayRole.Hito;
            	break;
		    default:
		        displayRole = CustomizeConstants.DisplayRole.Hito;
		        break;
		}

		FindObjectOfType<NetworkingGameMaster>().SetClientInputEnable(false);
		customizeEventHub?.UiUpdateEvent.EnableBGM?.Invoke(matchingBGM);
		
		customizeEventHub?.UiUpdateEvent.ChangeCharacter?.Invoke(charaId, displayRole, charaCustomize);
		customizeEventHub?.UiUpdateEvent.DataStoredLocal?.Invoke(XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.ALL);
		customizeEventHub?.UiUpdateEvent.MatchingCustomizeVisible?.Invoke(true);
		isCustomizeOpen = true;
		CallbackUtil.InvokeSafety(CustomizeCallback, !isCustomizeOpen);
	}
	
	/// <summary>
	/// Called from the UI exit event. It resends customize with change true, which bumps
	/// changeCount, re-enables input and reports true to the callback.
	/// </summary>
	private void customizeClosed()
	{
		customizeEventHub?.UiUpdateEvent.MatchingCustomizeVisible?.Invoke(false);
		var displayRole = DisplayRoleUtil.ConvertGameRole(CustomizeSceneData.CharaRole);
		ClientSendToServerCustomize(true);

		FindObjectOfType<NetworkingGameMaster>().SetClientInputEnable(true);
		isCustomizeOpen = false;
		
		CallbackUtil.InvokeSafety(CustomizeCallback, !isCustomizeOpen);
	}

	/// <summary>
	/// When the screen is open it fires the same exit event the UI uses, so customizeClosed runs
	/// and the data is sent.
	/// </summary>
	public void CloseCustomize()
	{
		if (isCustomizeOpen)
		{
			customizeEventHub?.UiUpdateEvent.MatchingCustomizeExit.Invoke();
            customizeEventHub?.UiUpdateEvent.MatchingCustomizeVisible?.Invoke(false);
        }
		
	}
	
	/// <summary>
	/// Input stays off until CloseMissionWindow, or until customize closes.
	/// </summary>
	public void OpenMissionWindow()
	{
		FindObjectOfType<NetworkingGameMaster>().SetClientInputEnable(false);
	}

	/// <summary>
	/// Customize also holds input disabled, so input returns here only when customize is closed.
	/// </summary>
	public void CloseMissionWindow()
	{
		if (!isCustomizeOpen)
		{
			FindObjectOfType<NetworkingGameMaster>().SetClientInputEnable(true);
		}
	}

	/// <summary>
	/// One-way: nothing in this class resets it, and each client heartbeat and server heartbeat
	/// reports it.
	/// </summary>
	public void FixCustomize()
	{
		isCustomizeFix = true;
	}

	public bool IsCustomizeFix()
	{
		return isCustomizeFix;
	}

	public bool IsServerCustomizeFix()
	{
		return isServerCustomizeFix;
	}

	public void SetModelLoaded()
	{
		isModelLoaded = true;
	}

	public bool IsModelLoaded()
	{
		return isModelLoaded;
	}

	private void onOnLoadedMyCharaModel()
	{
		eventHub.NetworkingSyncPlayerCharacterDataAccess.OnLoadedMyCharaModel -= onOnLoadedMyCharaModel;
		gmDataAccess.GameMainDataStores.BattleTeamStore.OnServerChangeLobbyRole += onLobbyChangeRole;
		gmDataAccess.GameMainDataStores.BattleTeamStore.OnClientApplyRole += onLobbyChangeRole;
		gmDataAccess.GameMainDataStores.ChatStore.OnBattleChat += onRecvChat;
	}

	/// <summary>
	/// Passes the client's own entry number so the use case can tell its own role change from
	/// others'.
	/// </summary>
	private void onLobbyChangeRole(int entryNumber, GameConstants.Role role)
	{
		MatchingUseCase.LobbyChangeRole(entryNumber, role, gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
	}
	
	public void SetPresenterReady()
	{
		_presenterReady = true;
	}

	/// <summary>
	/// Records the first roles both in the game master and locally, where RoleChange and Finish
	/// read them.
	/// </summary>
	public void ServerReadyType(GameConstants.Role aRole, GameConstants.Role bRole)
	{
        Debug.Log($"{GetType()} ServerReadyType {aRole} {bRole}");
        gmUseCase.ServerSetFirstRole(aRole, bRole);
		applyFirstRoles(aRole, bRole);
	}

	public void ServerSetSkipDemo(bool isDemoSkip)
	{
		_isSkipDemo = isDemoSkip;
		gmUseCase.ServerSetSkipDemo(_isSkipDemo);
	}

	public void ServerSetTeam(int entryNumber, BattleTeamDefs.EntryTeam team)
	{
		gmUseCase.ServerSetTeam(entryNumber, team);
	}

	public void ClientChatButtonPress(int buttonIndex)
	{
		eventHub.InputBattleUI.ChatButtonPressed(buttonIndex);
	}

	public void ClientSkillChangeButtonPress(GameConstants.Skill skill)
	{
		eventHub.InputBattleUI.SkillChangeButtonPressed(skill);
	}

	/// <summary>
	/// Chat is shown only once the sender's chat ids are registered in the chat store.
	/// </summary>
	private void onRecvChat(int entryNumber, int chatId)
	{
		Debug.Log($"{GetType()} onChat en:{entryNumber} cId:{chatId}");
		if (gmDataAccess.GameMainDataStores.ChatStore.IsFinishSettingChatId(entryNumber))
		{
			MatchingUseCase.ShowChat(entryNumber, chatId, gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
		}
	}

	
	/// <summary>
	/// Counts slots with a positive CharaId, which covers both humans and CPU players.
	/// </summary>
	public int EntryCount
	{
		get { return _customizeDatas.Count(cData => 0 < cData.CharaId); }
	}

	public int HumanCount
	{
		get { return _customizeDatas.Count(cData => 0 < cData.CharaId && cData.IsHuman); }
	}

	/// <summary>
	/// Reads the current phase from the phase store on each access.
	/// </summary>
	public GameMainPhaseDefine.Phase LastPhase
	{
		get { return gmDataAccess.GameMainDataStores.PhaseStore.Phase; }
	}

	public void ApplyPlayerCustomize(int entryNumber)
	{
		gmUseCase.SetPlayerCustomize(entryNumber, _customizeDatas[entryNumber]);
	}

	/// <summary>
	/// Only connected slots are checked: each needs a received CharaId and a fix flag from its
	/// heartbeat. With no connected clients the result is true.
	/// </summary>
	public bool IsAllClientFixed
	{
		get
        {
            for (int i = 0; i < _customizeDatas.Length; i++)
			{
                if (netDataAccess.IsConnectClient(i))
                {
                    if (_customizeDatas[i].CharaId == 0) { return false; }
                    if (!_customizeStatus[i].fix) { return false; }
                }
			}
			return true;
		}
	}

	/// <summary>
	/// Disconnects by the same two tests as IsAllClientFixed, logging which test failed.
	/// </summary>
	public void DisconnectNotFixedClient()
	{
        for (int i = 0; i < _customizeDatas.Length; i++)
		{
            if (netDataAccess.IsConnectClient(i))
            {
                if (_customizeDatas[i].CharaId == 0)
                {
                    Debug.LogError($"{GetType()} DisconnectNotFixedClient disconnect(chara id) en:{i}");
                    netDataAccess.DisconnectClient(i);
                }
                else if (!_customizeStatus[i].fix)
                {
                    Debug.LogError($"{GetType()} DisconnectNotFixedClient disconnect(fix) en:{i}");
                    netDataAccess.DisconnectClient(i);
                }
            }
		}
	}
	
	public int NotReachedPlayerFlag
	{
		get
		{
			return _notReachedPlayerFlag;
		}
		set
		{
			// Logs old and new values in hex only when the value changes.
			if (_notReachedPlayerFlag != value)
			{
				Debug.Log($"{GetType()} NotReachedPlayerFlag set {_notReachedPlayerFlag.ToString("x")} => {value.ToString("x")}");
				_notReachedPlayerFlag = value;
			}
		}
	}

	/// <summary>
	/// True only when every bit is clear, meaning every slot has been confirmed.
	/// </summary>
	public bool IsAllApplyed
	{
		get { return NotReachedPlayerFlag == 0; }
	}
	
	/// <summary>
	/// The loaded flag comes from each client's heartbeat; unconnected slots are ignored.
	/// </summary>
	public bool IsAllClientLoaded
	{
		get
        {
            for (int i = 0; i < _customizeStatus.Length; i++)
			{
                if (netDataAccess.IsConnectClient(i) && !_customizeStatus[i].loaded) { return false; }
			}
			return true;
		}
	}

	public void DisconnectNonLoadedClient()
	{
        for (int i = 0; i < _customizeStatus.Length; i++)
		{
            if (netDataAccess.IsConnectClient(i) && !_customizeStatus[i].loaded)
            {
                Debug.LogError($"{GetType()} DisconnectNonLoadedClient disconnect en:{i}");
                netDataAccess.DisconnectClient(i);
            }
		}
	}

	/// <summary>
	/// Tests bit i for slot i, so with flag 0x5 and slots 0 and 2 connected, both are disconnected.
	/// </summary>
	public void DisconnectNotReachedPlayer()
	{
        for (int i = 0; i < _customizeStatus.Length; i++)
		{
            if (netDataAccess.IsConnectClient(i) && ((NotReachedPlayerFlag & (1 << i)) != 0))
            {
                Debug.LogError($"{GetType()} DisconnectNotReachedPlayer disconnect en:{i} NotReachedPlayerFlag:{NotReachedPlayerFlag}");
                netDataAccess.DisconnectClient(i);
            }
		}
	}

	/// <summary>
	/// Cache shared by the three MakeComParamTable overloads; the ServerCreateComPlayer variants
	/// pick from it by index modulo its count.
	/// </summary>
	List<ComParameterParam> comParams = null;
	/// <summary>
	/// Builds the table only when none exists. The window starts at average rank minus and plus
	/// one, is clamped so it does not cross the low-rank threshold, and is kept within
	/// RANK_0001..RANK_0014. With threshold 5: average 5 gives 4..6, capped to 4..5; average 6
	/// gives 5..7, raised to 6..7.
	/// </summary>
	private void MakeComParamTable(GameConstants.MatchingRank aveMatchingRank)
	{
		if (comParams != null)
		{
			// 前のマッチングと同じなら新しく作らない。
			return;
		}
		comParams = new List<ComParameterParam>();

		var aveRank = aveMatchingRank;

		// Without "-io" in a local match, the menu bot level replaces the average rank.
		if (!CommandLineArgument.IsExists("-io", true) && ModeSelectScene.isLocalMatch)
		{
			aveRank = (GameConstants.MatchingRank)MatchingMLAPI.menuBotLevel;
		}
		
		var down = (GameConstants.MatchingRank)((int)aveRank - 1);
		var up = (GameConstants.MatchingRank)((int)aveRank + 1);
		var lowRank = (GameConstants.MatchingRank)SystemDataManager.Instance.GameConfig.lowRankMatchingThreshold;
		if ((int)aveRank <= 1)
		{
			up = GameConstants.MatchingRank.RANK_0001;
		}
		if ((int)aveRank <= (int)lowRank && lowRank < up)
		{
			up = lowRank;
		}
		if (lowRank < aveRank && down <= lowRank)
		{
			down = lowRank + 1;
		}
		if (down < GameConstants.MatchingRank.RANK_0001) { down = GameConstants.MatchingRank.RANK_0001; }
		if (GameConstants.MatchingRank.RANK_0014 < up) { up = GameConstants.MatchingRank.RANK_0014; }

		ComParameterModel model = MasterDataManager.LoadMasterData().ComParameter;
		List<ComParameterParam> _comParams = new List<ComParameterParam>();
		foreach (var param in model.param)
		{
			if (down <= param.matchingRank && param.matchingRank <= up)
			{
				_comParams.Add(param);
			}
		}

		// Random sort keys shuffle the candidates, so which entry survives per character below is
		// random.
		_comParams = _comParams.OrderBy(x => Random.Range(0.0f, 1.0f)).ToList();
		
		// Keeps one entry per character and excludes the player's own selected character.
		foreach (var param in _comParams)
		{
			if ((XrpcDataManager.Instance.UserCustomize.SelectCharacterID != param.charaId)
				&& null == comParams.FirstOrDefault(x => (x.charaId == param.charaId)))
			{
				comParams.Add(param);
			}
		}
		_comParams.Clear();
		_comParams = null;
	}

	/// <summary>
	/// Reuses the table only when its first entry already has this think level. Otherwise it
	/// rebuilds and orders by matching rank descending, random within equal ranks.
	/// </summary>
	private void MakeComParamTable(int cpuLevel)
	{
		if (comParams != null
			&& 0 < comParams.Count
			&& comParams[0].thinkLevel == cpuLevel)
		{
			// 前のマッチングと同じなら新しく作らない。
			return;
		}
		comParams = new List<ComParameterParam>();
		
		ComParameterModel model = MasterDataManager.LoadMasterData().ComParameter;
		foreach (var param in model.param)
		{
			if (param.thinkLevel == cpuLevel)
			{
				comParams.Add(param);
			}
		}
		comParams = comParams.OrderByDescending(x => x.matchingRank).ThenBy(x => Random.Range(0.0f, 1.0f)).ToList();
	}

	/// <summary>
	/// Always rebuilds, keeping master-data order for the listed ids.
	/// </summary>
	private void MakeComParamTable(List<int> idList)
	{
		comParams = new List<ComParameterParam>();
		
		ComParameterModel model = MasterDataManager.LoadMasterData().ComParameter;
		foreach (var param in model.param)
		{
			if (idList.Contains(param.id))
			{
				comParams.Add(param);
			}
		}
	}
	
	private List<int> shogoTable = null;
	
	/// <summary>
	/// Built once; holds the ids of titles with action type ComGetting, from which CPU titles are
	/// drawn at random.
	/// </summary>
	private void MakeShogo()
	{
		if (shogoTable != null) { return; }
		
		shogoTable = new List<int>();
		foreach (var param in MasterDataManager.GetInstance().Shogo.param)
		{
			if (param.actionType == ShogoActionType.ComGetting)
			{
				shogoTable.Add(param.id);
			}
		}
	}
	
	/// <summary>
	/// com compter
	/// </summary>
	/// <param name="entryNumber">en</param>
	public void ServerCreateComPlayerInPvEMode(int randomBaseIndex, int entryNumber)
	{
        // Entry numbers 3 and above use the enemy CPU level and lower ones the friends level; an
        // explicit enemy set for the entry takes priority over the level.
        ISakasamaDataStore sakasamaDataStore = gmDataAccess.GameMainDataStores.SakasamaDataStore;
        int cpuLv;
        if (entryNumber >= 3)
        {
            cpuLv = sakasamaDataStore.GetEnemyCpuLv();
        }
        else
        {
            cpuLv = sakasamaDataStore.GetFriendsCpuLv();
        }
        List<int> idList = sakasamaDataStore.GetEnemySet(entryNumber);
        if (idList != null)
        {
            MakeComParamTable(idList);
        }
        else
        {
            MakeComParamTable(cpuLv);
        }
        MakeShogo();
        // The table must not be empty, since a zero count throws DivideByZeroException. For
        // example, base 7, entry 4 and five params give index 11 % 5 = 1.
        int comFix = (randomBaseIndex + entryNumber) % comParams.Count;
        ComParameterParam param = comParams[comFix];
        ServerCreateComPlayer(entryNumber, param);
    }
	
	/// <summary>
	/// com compter
	/// </summary>
	/// <param name="entryNumber">en</param>
	public void ServerCreateComPlayer(int randomBaseIndex, int entryNumber, int cpuLevel)
	{
		// Picks a parameter set for this CPU level, then uses the same modulo pick as the other
		// overloads.
		MakeComParamTable(cpuLevel);
		MakeShogo();

		int comFix = (randomBaseIndex + entryNumber) % comParams.Count;		// ロール縛りが無いのでこうしても偏らない
		ComParameterParam param = comParams[comFix];
		ServerCreateComPlayer(entryNumber, param);
	}

	/// <summary>
	/// Same flow as the level overload, but the table is built from the rank window around
	/// aveMatchingRank.
	/// </summary>
	public void ServerCreateComPlayer(int randomBaseIndex, int entryNumber, GameConstants.MatchingRank aveMatchingRank)
	{
		MakeComParamTable(aveMatchingRank);
		MakeShogo();

		int comFix = (randomBaseIndex + entryNumber) % comParams.Count;		// ロール縛りが無いのでこうしても偏らない
		ComParameterParam param = comParams[comFix];
		ServerCreateComPlayer(entryNumber, param);
	}

	/// <summary>
	/// Fills the slot from master data. First throws if no skill is exclusive to the character or
	/// the character row is missing. Revision 1 and fix true make heartbeats and
	/// ServerSendToClientPlayerCustom treat the CPU as applied and fixed.
	/// </summary>
	private void ServerCreateComPlayer(int entryNumber, ComParameterParam param)
	{
		var model = MasterDataManager.LoadMasterData();
		int uniqueSkillId = model.SkillData.param.First(p => p.exclusive == param.charaId).skillID;
		var charaParam = model.CharaData.param.First(p => p.charaID == param.charaId);

		NetCommandPlayerCustomData customize = _customizeDatas[entryNumber];
		customize.MatchingRank = param.matchingRank;
		// CPU power comes from the rank table alone, without the contribution average that humans
		// add.
		customize.Power = SystemDataManager.Instance.GameConfig.matchingRankToPower[(int)customize.MatchingRank];
		customize.GroupId = "COM";
		customize.CharaId = param.charaId;
		customize.Name = param.playerName;
		customize.HideName = false;
		customize.IsHuman = false;
		customize.ComId = (ushort)param.id;
		customize.IsBurst = false;
		
		// 修飾語（コードで管理ならハードコードしても良いらしい）
		customize.TitleId = shogoTable[UnityEngine.Random.Range(0, shogoTable.Count)];

		// スキル
		customize.USkillId = uniqueSkillId;
		customize.CSkillId = param.commonSkillId;
		customize.USkillLevel = param.uniqueSkillLv;
		customize.CSkillLevel = param.commonSkillLv;
		// アビリティ
		customize.UAbilityId = param.ability1Id;
		customize.CAbility1Id = param.ability2Id;
		customize.CAbility2Id = param.ability3Id;
		customize.UAbilityLevel = param.ability1Lv;
		customize.CAbility1Level = param.ability2Lv;
		customize.CAbility2Level = param.ability3Lv;
		// チャット
		for (int i = 0; i < 8; i++)
		{
			// Every chat slot for both roles gets id 1.
			customize.ChaserChatIds[i] = 1;
			customize.GetterChatIds[i] = 1;
		}
		
		// カスタマイズ
		// コンピュータの場合はDBからデフォルトを使用する。
		customize.Customize = new CharacterModelCustomize();
		customize.Customize.idHitoBody = charaParam.defaultHitoBodyAccID;
		customize.Customize.idHitoHeadAcc = charaParam.defaultHitoHeadAccID;
		customize.Customize.idHitoShoes = charaParam.defaultHitoFootAccID;
		customize.Customize.idHitoOthers = charaParam.defaultHitoOthersAccID;
		customize.Customize.idOniBody = charaParam.defaultOniBodyAccID;
		customize.Customize.idOniHeadAcc = charaParam.defaultOniHeadAccID;
		customize.Customize.idOniShoes = charaParam.defaultOniFootAccID;
		customize.Customize.idOniWeapon = charaParam.defaultOniWeaponAccID;
		customize.Customize.idOniOthers = charaParam.defaultOniOthersAccID;

		// CPU players carry no trophies.
		customize.tropyId = new string[0];

		// CustomizeStatus is a class, so changing cs updates the array slot.
		var cs = _customizeStatus[entryNumber];
		cs.revision = 1;
		cs.fix = true;

		gmUseCase.ServerCreateComPlayer(entryNumber);
        // A spectator host has a negative entry number, so 0 is used as the client entry passed
        // on.
        int cpEN = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (cpEN < 0)
        {
            cpEN = 0;
        }
		MatchingUseCase.ApplyPlayerCustomize(entryNumber, cpEN, customize);
	}
	
	public IBattlePlayerForUIDataStore BattlePlayerForUI
	{
		get { return gmDataAccess.GameMainDataStores.BattlePlayerForUIDataStore; }
	}

	/// <summary>
	/// Looks the object up again each call instead of relying on the cached field.
	/// </summary>
	void appearCircle()
	{
		resultPositions = FindObjectOfType<MatchmakingResultPositions>();
		resultPositions.Appear();
	}

	void disappearCircle()
	{
		resultPositions = FindObjectOfType<MatchmakingResultPositions>();
		resultPositions.Disappear();
	}

	/// <summary>
	/// Shows the result view, moves characters to their positions and switches the main camera's
	/// render target to the result positions. A missing camera ends the method early, leaving
	/// Finish without the references it uses.
	/// </summary>
	public async Task AllAligned()
	{
		Debug.Log($"{GetType()} enter AllAligned");

		eventHub.NetworkingSyncPlayerCharacterDataAccess.BattlePlayerUnitRoot.MatchMakeResultShow(true);
		appearCircle();
		resultPositions = FindObjectOfType<MatchmakingResultPositions>();
		warpCharacters(resultPositions);

		battleMainCamera = FindObjectOfType<BattleMainCamera>();

		if (battleMainCamera == null)
		{
			Debug.LogError("battleMainCamera not found");
			return;
		}

		if (battleMainCamera.mainCamera == null)
		{
			Debug.LogError("battleMainCamera.mainCamera not found");
			return;
		}

		battleMainCamera.mainCamera.enabled = false;
		resultPositions.Camera(true, battleMainCamera.mainCamera.targetTexture);
		
		// Gives the camera switch 33 ms before the caller continues.
		await Task.Delay(33);
		Debug.Log($"{GetType()} leave AllAligned");
	}

	/// <summary>
	/// Waits until team roles match the first roles, then reports the client's role to the use case
	/// and switches stage objects to it. Equal first roles are only logged, not corrected.
	/// </summary>
	public async Task RoleChange()
	{
		Debug.Log($"{GetType()} enter RoleChange");

		Debug.Log($"{GetType()} server set team role");

		if (_firstRoles[0] == _firstRoles[1])
		{
			Debug.LogError($"ロールが分かれていない {_firstRoles[0]},{_firstRoles[1]}");
        }

        var tcs = new TaskCompletionSource<bool>();
        StartCoroutine(coSetTeamRole(_firstRoles[0], _firstRoles[1], tcs));
        await tcs.Task;

        IBattleTeamStore btStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore;
        int clientEntryNumber = btStore.ClientPlayerEntryNumber;
		// Spectators are treated as entry 0 so a member can still be read.
		if (clientEntryNumber < 0)
		{
			clientEntryNumber = 0;
		}
		var member = btStore.Member(clientEntryNumber);

		Debug.Log($"{GetType()} lobby change role {member.Role}");
		MatchingUseCase.LobbyChangeRole(clientEntryNumber, member.Role, clientEntryNumber);

		Debug.Log($"{GetType()} post effect cEN:{clientEntryNumber} role:{member.Role} {member.Team}");

		// startのアニメがおかしくなっている気がするので、これに変更
		eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.Change(member.Role);

		await Task.Delay(33);

		// Only the server asks the game master to align players.
		if (gmDataAccess.GameMainDataStores.IsServer)
		{
			gmUseCase.PlayerAlign(true);
		}
		Debug.Log($"{GetType()} leave RoleChange");
	}

	/// <summary>
	/// The server applies roles directly. A client polls each frame until every member's role
	/// matches (Friend gets aRole, others bRole) for five frames in a row; any mismatch resets the
	/// count. After 10 seconds it logs the roster and disconnects from the server.
	/// </summary>
	private IEnumerator coSetTeamRole(GameConstants.Role aRole, GameConstants.Role bRole, TaskCompletionSource<bool> tcs)
	{
		var btStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore;
		if (gmDataAccess.GameMainDataStores.IsServer)
		{
			gmUseCase.ServerSetTeamRole(aRole, bRole);
		}
		else
		{
			var count = 0;
			var timestamp = Time.time;
			bool error = false;

			// Example: match, match, mismatch (count back to 0), then five matches; the wait ends
			// on that fifth consecutive match.
			yield return new WaitWhile(() =>
			{
				if (10.0f < Time.time - timestamp)
				{
					string disp = $"coSetTeamRole timeout {aRole} {bRole} \n";
					foreach (var member in btStore.Members)
					{
						// オートの場合はroleがNoneになっているかも。これ以降の処理で再度ロールが修正されるのでそれまで待つ。
						var auto = (member.Team == BattleTeamDefs.EntryTeam.Friend) ? aRole : bRole;
						disp += $"{member.EntryNumber} {member.Team} {member.Role}\n";
					}
					Debug.LogError(disp);
					error = true;
					return false;
				}

                foreach (var member in btStore.Members)
                {
                    GameConstants.Role role = (member.Team == BattleTeamDefs.EntryTeam.Friend) ? aRole : bRole;
                    if (member.Role != role)
                    {
                        count = 0;
                        return true;
                    }
                }

                int beforeCount = count;
                count = beforeCount + 1;
                return (!gmDataAccess.GameMainDataStores.IsServer && (count < 5));
            });

			if (error)
			{
				netDataAccess.DisconnectFromServer();
			}

			if(gmDataAccess.GameMainDataStores.IsServer)
			{
				gmUseCase.ServerSetTeamRole(aRole, bRole);
			}
		}
		tcs.TrySetResult(true);
	}

	/// <summary>
	/// Spectators read entry 0's team. The team's integer value is the index into _firstRoles.
	/// </summary>
	public GameConstants.Role ClientFirstRole
	{
		get
		{
			var dataStores = gmDataAccess.GameMainDataStores;
			int cpEN = dataStores.BattleTeamStore.ClientPlayerEntryNumber;
            if (cpEN < 0)
            {
                cpEN = 0;
            }
			BattleTeamDefs.EntryTeam team = dataStores.BattleTeamStore.Member(cpEN).Team;
			GameConstants.Role role = _firstRoles[(int)team];
			Debug.Log($"{GetType()} ClientFirstRole en:{cpEN} team:{team} role:{role}");
			return role;
		}
	}

	/// <summary>
	/// Spectators read entry 0's unit.
	/// </summary>
	public int ClientCharaId
	{
		get
		{
			var dataStores = gmDataAccess.GameMainDataStores;
			int cpEN = dataStores.BattleTeamStore.ClientPlayerEntryNumber;
			if (cpEN < 0)
			{
				cpEN = 0;
			}

			return dataStores.BattlePlayerUnitRoot.BattlePlayerUnit(cpEN).CharaId;
		}
	}

	/// <summary>
	/// Undoes AllAligned's camera switch, so it needs resultPositions and battleMainCamera set. The
	/// "GameStage" prefix (nine characters) is stripped, so "GameStageShibuya01" reports as
	/// "Shibuya01".
	/// </summary>
	public void Finish(int matchId)
	{
		resultPositions.Camera(false, null);
		battleMainCamera.mainCamera.enabled = true;
		gmUseCase.PlayerAlign(false);
		
		disappearCircle();
		resultPositions = null;
		battleMainCamera = null;

		string mapName;
		if (eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.StageName.StartsWith("GameStage"))
		{
			mapName = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.StageName.Substring(9);
		}
		else
		{
			mapName = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.StageName;
		}
		gmUseCase.MatchMakeFix(matchId, mapName, _customizeDatas.Count(c => c.IsHuman), _firstRoles[0], _firstRoles[1]);
        Debug.Log($"{GetType()} align end {_firstRoles[0]} {_firstRoles[1]}");
    }

	/// <summary>
	/// Friends go to the friend position at their UIId. Enemies use UIId minus the friend count, so
	/// with three friends an enemy with UIId 4 takes rival slot 1.
	/// </summary>
	private void warpCharacters(MatchmakingResultPositions resultPositions)
	{
		var bpData = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerForUIDataStore;
		var bpRunit = eventHub.NetworkingSyncPlayerCharacterDataAccess.BattlePlayerUnitRoot;

		foreach (var friend in bpData.Friends)
		{
			var trans = resultPositions.FriendsPositionTransformList[friend.UIId];
			bpRunit.WarpToMatchMakePosition(friend.EntryNumber, trans);

			if (eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SakasamaDataStore.IsSakasamaMode)
			{
				//=================================================================
				// サカサマ塔最終ステージ ロビーUI座標ずらし対応
				//=================================================================
				int selectTower = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
				// In this special tower mode, friends other than entry 0 are moved to the
				// not-joining positions without rank or trophy. Entry 0 is shifted one friend slot
				// along, and its rank and trophy go to that shifted slot.
				if (MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(selectTower).specialMode == SakasamaTowerParam.SPECIAL_TYPE.allBurstOrEliteFinalMgmt)
				{
					// # いきなり追加時は座標がずれるの対策するため
					if (friend.EntryNumber != 0)
					{
						trans = resultPositions.NotJoinsPositionTransformList[friend.UIId];
						bpRunit.WarpToMatchMakePosition(friend.EntryNumber, trans);
					}
					else
					{
						// # 暫定で手動で場所ずらする。
						var reTrans = resultPositions.FriendsPositionTransformList[friend.UIId + 1];
						bpRunit.WarpToMatchMakePosition(friend.EntryNumber, reTrans);
						resultPositions.SetFriendsRank(friend.UIId + 1, _customizeDatas[friend.EntryNumber].MatchingRank);
						resultPositions.SetFriendTrophy(friend.UIId + 1, _customizeDatas[friend.EntryNumber].tropyId);
					}
				}
				else
				{
					resultPositions.SetFriendsRank(friend.UIId, _customizeDatas[friend.EntryNumber].MatchingRank);
					resultPositions.SetFriendTrophy(friend.UIId, _customizeDatas[friend.EntryNumber].tropyId);
				}
			}
			else
			{
				resultPositions.SetFriendsRank(friend.UIId, _customizeDatas[friend.EntryNumber].MatchingRank);
				resultPositions.SetFriendTrophy(friend.UIId, _customizeDatas[friend.EntryNumber].tropyId);
				bpRunit.WarpToMatchMakePosition(friend.EntryNumber, trans);
			}

			Debug.Log($"{GetType()} warp friend en:{friend.EntryNumber} pos:{trans.position}");
		}

		foreach (var enemy in bpData.Enemies)
		{
			var rivalNo = (enemy.UIId - bpData.Friends.Length);
			var trans = resultPositions.EnemyesPositionTransformList[rivalNo];
			bpRunit.WarpToMatchMakePosition(enemy.EntryNumber, trans);
			resultPositions.SetRivalRank(rivalNo, _customizeDatas[enemy.EntryNumber].MatchingRank);
			resultPositions.SetRivalTrophy(rivalNo, _customizeDatas[enemy.EntryNumber].tropyId);
			
			Debug.Log($"{GetType()} warp enemy en:{enemy.EntryNumber} pos:{trans.position}");
		}
	}

	/// <summary>
	/// Sends this client's stage proposal as command byte plus packed string; the server keeps only
	/// the first one it receives.
	/// </summary>
	private void clientSendToServerStageName(string stageName)
	{
		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				Debug.Log($"{GetType()} send StageName:{stageName}");
				writer.WriteByte((byte) NetworkingModulesControlEvent.netCommand.STAGE_NAME);
				writer.WriteStringPacked(stageName);
			}

			netControlEvent.ClientSendStream?.Invoke(buffer);
		}
	}

	/// <summary>
	/// A stream may hold several commands, so the loop reads until the end. Each case must consume
	/// exactly its own payload, which is why payloads that are not used are still read and dropped.
	/// </summary>
	private void onServerRecvStream(int entryNumber, Stream stream)
	{
		using (var reader = PooledNetworkReader.Get(stream))
		{
			while (stream.Position < stream.Length)
			{
				NetworkingModulesControlEvent.netCommand command = (NetworkingModulesControlEvent.netCommand)reader.ReadByte();
				switch (command)
				{
					case NetworkingModulesControlEvent.netCommand.HEARTBEAT:
						{
							StringBuilder sb = new StringBuilder();
							sb.Append($"{GetType()} onServerRecvStream heartbeat en:{entryNumber} ");
							
							var fixed_ = reader.ReadBool();
							sb.Append($"fix:{fixed_} ");
							var loaded = reader.ReadBool();
							sb.Append($"loaded:{loaded} ");
							var isStageReached = reader.ReadBool();
							sb.Append($"isStageReached:{isStageReached} ");

							// cs refers to the array's status object, so the fix and loaded flags
							// are stored for this slot.
							var cs = _customizeStatus[entryNumber];
							cs.fix = fixed_;
							cs.loaded = loaded;
							ushort[] revisions = new ushort[_customizeDatas.Length];
							sb.Append($"rev[");
							for (int i = 0; i < _customizeDatas.Length; i++)
							{
								revisions[i] = reader.ReadUInt16Packed();
								sb.Append($"{revisions[i]} ");
							}
							sb.Append($"]");
							// Matches the client's WritePadBits after the revisions.
							reader.SkipPadBits();
							MatchingUseCase.ServerRecvHeartbeat(entryNumber, cs.fix, isStageReached, revisions);
							
							Debug.Log(sb.ToString());
						}
						break;
					case NetworkingModulesControlEvent.netCommand.STAGE_NAME:
						{
							var stageName = reader.ReadStringPacked();
							// The first proposal wins; later clients' names are read and ignored.
							if (_recvStageName.Length == 0)
							{
								_recvStageName = stageName;
								Debug.Log($"stageName:{_recvStageName}");
							}
						}
						break;
					case NetworkingModulesControlEvent.netCommand.CUSTOMIZE:
						if (_presenterReady)
						{
							var cData = _customizeDatas[entryNumber];
							cData.ReadStream(reader);
							// The stored revision is the sender's changeCount; echoing it in
							// server heartbeats lets the client detect a lost update.
							_customizeStatus[entryNumber].revision = reader.ReadUInt16Packed();

							MatchingUseCase.ApplyPlayerCustomize(entryNumber, gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber, cData);
							var gId = cData.GroupId;
							MatchingUseCase.SetMatchingGroupId(entryNumber, gId, cData.Power);

							gmUseCase.ServerEntryPlayer(entryNumber);
							Debug.Log($"{GetType()} recv en:{entryNumber} charaId:{cData.CharaId} mg:{gId}");
						}
						else
						{
							// Reads into a throwaway object so the commands that follow in the
							// stream still line up.
							var dummy = new NetCommandPlayerCustomData();
							dummy.ReadStream(reader);
							var revision = reader.ReadUInt16Packed(); // To avoid Out of range stream
						}
						break;
					case NetworkingModulesControlEvent.netCommand.CHANGE_ROLE:
						Debug.Log($"{GetType()} recv ChangeClientRole en:{entryNumber}");
						gmUseCase.ServerChangeLobbyRole(entryNumber);
						break;
					case NetworkingModulesControlEvent.netCommand.NEXT_PHASE:
						++_serverRecvNextPhaseCount;
						break;
					case NetworkingModulesControlEvent.netCommand.EMOTE:
						{
							reader.SkipPadBits();
							int idEmote = reader.ReadInt32();
							if (_presenterReady)
							{
								Debug.Log($"{GetType()} recv emote en:{entryNumber} id:{idEmote}");
								using (var buffer = PooledNetworkBuffer.Get())
								{
									using (var writer = PooledNetworkWriter.Get(buffer))
									{
										// The sender's entry number from the connection is
										// prefixed, so clients know whose emote to play.
										writer.WriteByte((byte) entryNumber);
										writer.WritePadBits();
										writer.WriteInt32(idEmote);
									}

									netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.EMOTE, buffer);
								}
							}
						}
						break;
					default:
                        Debug.LogError($"unknown command {command} en:{entryNumber} stream.Pos:{stream.Position}/{stream.Length}");
                        if (SystemDataManager.Instance.Verification.disconnectInvalidCommandHost)
                        {
						    netDataAccess.DisconnectClient(entryNumber);
                        }
						break;
				}
			}
		}
	}

	/// <summary>
	/// No command byte is written because the command travels separately as a
	/// ServerSendStreamCommand. Nothing is sent before the presenter is ready or while the name is
	/// empty.
	/// </summary>
	public void ServerSendToClientStageName()
	{
		if (_presenterReady)
		{
			var stageName = gmDataAccess.GameMainDataStores.SyncStageObjects.StageName;
			if (0 < stageName.Length)
			{
				using (var buffer = PooledNetworkBuffer.Get())
				{
					using (var writer = PooledNetworkWriter.Get(buffer))
					{
						writer.WriteStringPacked(stageName);
					}

					netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.STAGE_NAME, buffer);
				}
			}
		}
	}

	/// <summary>
	/// Only slots with a character and a non-zero revision are sent. Layout: entry byte, pad bits,
	/// data, fix, loaded, revision, matching the client's CUSTOMIZE case.
	/// </summary>
	public void ServerSendToClientPlayerCustom(int entryNumber)
	{
		var cData = _customizeDatas[entryNumber];
		var cStatus = _customizeStatus[entryNumber];
		if (0 < cData.CharaId && 0 < cStatus.revision)
		{
			Debug.Log($"{GetType()} server command PlayerCustomize en:{entryNumber} cid:{cData.CharaId}");
			using (var buffer = PooledNetworkBuffer.Get())
			{
				using (var writer = PooledNetworkWriter.Get(buffer))
				{
					writer.WriteByte((byte) entryNumber);
					writer.WritePadBits();
					cData.WriteStream(writer);
					writer.WriteBool(cStatus.fix);
					writer.WriteBool(cStatus.loaded);
					writer.WriteUInt16Packed(cStatus.revision);
				}

				netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.CUSTOMIZE, buffer);
			}
		}
	}

	/// <summary>
	/// Six revisions followed by the server's own fix flag, in the order the client's HEARTBEAT
	/// case reads them.
	/// </summary>
	public void ServerSendToClientHeartbeat()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append($"{GetType()} ServerSendToClientHeartbeat ");

		using (var buffer = PooledNetworkBuffer.Get())
		{
			using (var writer = PooledNetworkWriter.Get(buffer))
			{
				sb.Append($"rev[");
				for (int i = 0; i < _customizeDatas.Length; i++)
				{
					writer.WriteUInt16Packed(_customizeStatus[i].revision);
					sb.Append($"{_customizeStatus[i].revision},");
				}
				sb.Append($"]");
				writer.WriteBool(isCustomizeFix);
				sb.Append($" isCustomizeFix:{isCustomizeFix}");
				writer.WritePadBits();
			}

			netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.HEARTBEAT, buffer);
		}

		Debug.Log(sb.ToString());
	}

	/// <summary>
	/// Unlike the server side, each stream carries one command, which is passed in separately.
	/// </summary>
	private void onClientRecvStream(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
	{
		string msg = $"{GetType()} command {command} {stream.Position} {stream.Length} ";
		using (var reader = PooledNetworkReader.Get(stream))
		{
			switch (command)
			{
				case NetworkingModulesControlEvent.ServerSendStreamCommand.HEARTBEAT:
					if (_presenterReady)
					{
						var cpEN = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
						int notReachedPlayerFlag = 0;
						msg += $"rev[";
						for (int i = 0; i < _customizeDatas.Length; i++)
						{
							var revision = reader.ReadUInt16Packed();
							msg += $"{revision} ";
							if (cpEN == i)
							{
								// A revision for the client's own slot that differs from
								// changeCount means the server lacks the latest data; the resend
								// uses change false, so the count is kept.
								if (revision != changeCount)
								{
									Debug.Log($"{GetType()} 自分のカスタマイズを再送");
									ClientSendToServerCustomize(false);
								}
								
							}
							// A slot is marked not reached when the server has nothing (0) or a
							// revision other than the one held here; for example, server revision
							// 3 against local 2 for slot 2 sets 0x4.
							if (revision == 0 || revision != _customizeStatus[i].revision)
							{
								notReachedPlayerFlag |= (1 << i);
							}
						}
						msg += $"] ";
						isServerCustomizeFix = reader.ReadBool();
						msg += $"isServerCustomizeFix:{isServerCustomizeFix} ";
						
						// The host keeps its flag unchanged by heartbeats.
						if (!netDataAccess.IsHost)
						{
							NotReachedPlayerFlag = notReachedPlayerFlag;
						}

						msg += "NotReachedPlayerFlag:" + notReachedPlayerFlag.ToString("x") + "," + NotReachedPlayerFlag.ToString("x");
						Debug.Log(msg);
					}
					else
					{
						for (int i = 0; i < _customizeDatas.Length; i++)
						{
							var revision = reader.ReadUInt16Packed(); // To avoid Out of range stream
						}
						
						var sfc = reader.ReadBool(); // To avoid Out of range stream
					}
					break;
				case NetworkingModulesControlEvent.ServerSendStreamCommand.STAGE_NAME:
					{
					// Every broadcast overwrites the local name, so the server's choice replaces a
					// client's own proposal.
					_recvStageName = reader.ReadStringPacked();
					Debug.Log($"{msg} stage:{_recvStageName}");
					break;
					}
				case NetworkingModulesControlEvent.ServerSendStreamCommand.CUSTOMIZE:
					if (_presenterReady)
					{
						int entryNumber = reader.ReadByte();
						reader.SkipPadBits();
						// An out-of-range entry number still has its whole payload read before the
						// command is dropped.
						if (entryNumber >= _customizeDatas.Length || entryNumber >= _customizeStatus.Length)
						{
							new NetCommandPlayerCustomData().ReadStream(reader);
							reader.ReadBool();
							reader.ReadBool();
							reader.ReadUInt16Packed();
							Debug.LogError($"{msg} invalid en:{entryNumber}");
							break;
						}
						var cData = _customizeDatas[entryNumber];
						cData.ReadStream(reader);
						var cStatus = _customizeStatus[entryNumber];
						cStatus.fix = reader.ReadBool();
						cStatus.loaded = reader.ReadBool();
						cStatus.revision = reader.ReadUInt16Packed();
						Debug.Log(msg + $" en:{entryNumber} {cData.CharaId} {cData.Name} {cData.HideName} {cStatus.fix} {cStatus.revision}");
						MatchingUseCase.ApplyPlayerCustomize(entryNumber, gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber, cData);
						MatchingUseCase.SetMatchingGroupId(entryNumber, cData.GroupId, cData.Power);
					}
					else
					{
						var dummy = reader.ReadByte();
						reader.SkipPadBits();
						new NetCommandPlayerCustomData().ReadStream(reader);
						var fix = reader.ReadBool();
						var loaded = reader.ReadBool();
						var rev = reader.ReadUInt16Packed();
					}
					break;
				case NetworkingModulesControlEvent.ServerSendStreamCommand.EMOTE:
					if (_presenterReady)
					{
						var entryNumber = reader.ReadByte();
						reader.SkipPadBits();
						int idEmote = reader.ReadInt32();
						Debug.Log(msg + $" en:{entryNumber} idEmote:{idEmote} ");
						
						IBattlePlayerUnit pUnit = null;
                        if (gmDataAccess is object && gmDataAccess.GameMainDataStores is object
                            && gmDataAccess.GameMainDataStores.BattlePlayerUnitRoot is object)
						{
							pUnit = gmDataAccess.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
						}

						if (pUnit == null)
						{
							break;
						}

						// Clients that are not the server play only emotes addressed to their own
						// entry number.
						if (!netDataAccess.IsServer && entryNumber != gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
						{
							break;
						}
						pUnit.Player?.PlayEmote(idEmote);
					}
					else
					{
						reader.ReadByte();
						reader.SkipPadBits();
						reader.ReadInt32();
					}
					break;
				default:
					Debug.LogError($"unknown command :{command}");
					// Disconnects only when the verification setting asks for it.
					if (SystemDataManager.Instance.Verification.disconnectInvalidCommandClient)
					{
						netDataAccess.DisconnectFromServer();
					}
					break;
			}
		}
	}

	#region private
	/// <summary>
	/// Changes the stored roles only on a difference, which keeps the log to real changes.
	/// </summary>
	private void applyFirstRoles(GameConstants.Role aRole, GameConstants.Role bRole)
	{
		if (_firstRoles[0] != aRole || _firstRoles[1] != bRole)
		{
			_firstRoles[0] = aRole;
			_firstRoles[1] = bRole;
			Debug.Log($"{GetType()} change firstRoles {_firstRoles[0]} {_firstRoles[1]}");
		}
	}
	#endregion

	/// <summary>
	/// Returns null when no battle config exists, when a non-Normal mode has a matching type other
	/// than Beginner, Rare or Legend, or when the chosen list is empty. Sakasama and Pvp use list
	/// 0. Beginner uses its configured list id when in range.
	/// </summary>
	private List<SystemGameConfigBattleItemData.Data> GetCurrentBattleItemList(string stageName)
	{
		List<SystemGameConfigBattleItemData.Data> dataList = null;
		SystemPlayStageData playStage = SystemDataManager.Instance.PlayStage;
		List<SystemGameConfigBattleItemData.Stage> lists = SystemDataManager.Instance.GameConfigBattle.datas;
		MatchingConfig.MatchingMode mode = MatchingConfig.GetMatchingMode();
		MatchingConfig.MatchingType type = MatchingConfig.GetMatchingType();
		if (lists == null || lists.Count <= 0)
		{
			return null;
		}
		if (mode == MatchingConfig.MatchingMode.Sakasama)
		{
			dataList = lists[0].datas;
		}
		else if (mode == MatchingConfig.MatchingMode.Pvp)
		{
			dataList = lists[0].datas;
		}
		else if(type == MatchingConfig.MatchingType.Beginner)
		{
			int beg = playStage.beginner_battleitem_list_id;
			dataList = (0 <= beg && beg < lists.Count) ? lists[beg].datas : lists[0].datas;
		}
		else
		{
			// Column of stage_battleitem_list_id: 0 for Normal mode, 1 for the Rare type, 2 for
			// the Legend type.
			int rare = -1;
			if (mode == MatchingConfig.MatchingMode.Normal)
			{
				rare = 0;
			}
			else if (type == MatchingConfig.MatchingType.Rare)
			{
				rare = 1;
			}
			else if (type == MatchingConfig.MatchingType.Legend)
			{
				rare = 2;
			}
			else
			{
				return null;
			}

			for (int i = 0; i < playStage.stage_data.Count; i++)
			{
				StageData data = playStage.stage_data[i];
				String id = data.stage_id;
				// Matches in both directions, so the "GameStage"-prefixed name still finds its
				// plain stage id. A later matching entry overwrites an earlier one, and entries
				// with fewer than three ids are skipped.
				if (id.Contains(stageName) || stageName.Contains(id))
				{
					if (data.stage_battleitem_list_id.Count >= 3)
					{
						int itemListId = data.stage_battleitem_list_id[rare];
						// An out-of-range list id falls back to list 0.
						dataList = (0 <= itemListId && itemListId < lists.Count) ? lists[itemListId].datas : lists[0].datas;
					}
				}
			}
			if (dataList == null)
			{
				dataList = lists[0].datas;
			}
		}
		if (dataList == null || dataList.Count <= 0)
		{
			return null;
		}
		return dataList;
	}

	/// <summary>
	/// A class rather than a struct, so status objects read from the array can be changed in place.
	/// </summary>
	private class CustomizeStatus
	{
		public ushort revision;
		public bool fix;
		public bool loaded;
	}
}
