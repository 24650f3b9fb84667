/*
 * Runs a chase tutorial in which one process plays both server and client. Start loads character
 * master data, sets up a camera the player cannot steer, begins loading the tutorial stage and
 * starts CoMakeCharacter. That coroutine builds the data stores, rule judgements, teams, six units
 * and their skills, and sets isStarted as its last step. Until then Update, FixedUpdate and
 * LateUpdate do nothing. Afterwards FixedUpdate runs the server rules, LateUpdate packs unit 0's
 * state into a queue and Update replays it a few frames late, while server broadcasts are fed
 * straight back in as client receives until FinalizeTutorial tears everything down.
 */
using System;
using System.IO;
using System.Linq;
using AvatarStudio.Presentation;
using AvatarStudio.Presentation.MessageHub;
using KeyPowerRate;
using Newtonsoft.Json;
using SerializedJotai.Saves;
using TAuthTest;
using UJK.Common;
using UJKNET;
using UJK.Core;
using UnibusEvent;
using UnityEngine;
using UnityEngine.Events;
using ChaseGame.Log;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.Script;
using DS.XRPC.Model;
using ChaseGame.Command;
using ChaseGame.Command.Data;
using AppDefinition;
using ChaseGame.Record;
using Win10act.Log;
using StorageModel = Prota.Unity.StorageMeansData;
using ChaseGame.Tutorial;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace ChaseGame.Tutorial
{
public class TutorialRun : MonoBehaviour
{
    /// <summary>
    /// Gate for the three update methods. Release clears it at the start of CoMakeCharacter, and
    /// only the coroutine's last step sets it true, so no frame touches half-built units or stores.
    /// </summary>
    private bool isStarted = false;
    public bool IsStarted { get => isStarted; }
    private bool isRegisteredFixUpdateFunc = false;
    public bool IsRegisteredFixUpdateFunc { get => isRegisteredFixUpdateFunc; }
    private bool isTutorialFinished = false;
    public bool IsTutorialFinished { get => isTutorialFinished; }

    /// <summary>
    /// Input of the player-controlled unit. Update clears it and refills it from BattleInput each
    /// frame, and CoMakeCharacter also hands it to the event hub as the input shortcut.
    /// </summary>
    private TutorialPlayerInput m_tutorialPlayerInput = new TutorialPlayerInput();
    private NopPlayerInput m_NopInput = new NopPlayerInput();
    private BattlePlayerUnitRoot playerUnitRoot = null;
    private IGameMainDataStores gameMainDataStores;
    private ChasePlayerAudioSelfPlayer m_AudioSelf = null;
    private ChasePlayerAudioOtherPlayer[] m_AudioOther = null;
    private ChasePlayerAudioNop m_AudioNop = null;
    private ICameraHVBase m_MainCamera = null;

    private void Start()
    {
        //キャラ設定
        var masterData = MasterDataManager.LoadMasterData();
        CharaDataModel charaData = masterData.CharaData;

        //データベースからゲーム用のイメージに変更
        BattleInput = new ChaseBattleInputGamePad();
        // Master rows get 1-based keys: row 0 is stored under 1, row 1 under 2, and so on.
        // CharaChange's argument must be one of these keys, or the dictionary lookup throws
        // KeyNotFoundException.
        for (var i = 0; i < charaData.param.Count; i++)
        {
            var param = charaData.param[i];
            m_CharaIdList.Add(i+1, param);
        }

        m_MainCamera = FindObjectOfType<CameraHVBase>();
        m_MainCamera.Build(new ChaseBattleCameraInput());

        // The player cannot steer the camera; instead LateUpdate points it at unit 0 every frame.
        m_MainCamera.IsControllableByPlayer = false;

        string stageDefinition = "GameStageTutorial";
        // This only begins the load; CoMakeCharacter waits on FStage.IsLoaded before it gives the
        // stage to the data stores.
        FStage.LoadStage(stageDefinition);

        CharaChange(GameConstants.GetCharacterID(GameConstants.Character.marquise));

    }

    /// <summary>
    /// Holds snapshots of unit 0. LateUpdate adds one per frame once started, and Update takes at
    /// most one per frame.
    /// </summary>
    private Queue<CharaStatePacket> m_PacketQueue = new Queue<CharaStatePacket>();

    /// <summary>
    /// Snapshot of one unit's movement and animation state for one frame, holding the values
    /// ResultApply.SetUpdateResult and AppliedPosition take.
    /// </summary>
    private class CharaStatePacket
    {
        public int animationStateHash;
        public int sequenceNumber;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
        public float run;
        public float height;
        public bool isPhysicsInvalid;
    }

    private void Update()
    {
        if(isTutorialFinished){return;}
        // Escape finishes the tutorial in a debug build only, as the root ends it; once set, Update,
        // FixedUpdate and LateUpdate all return early, and nothing here clears it again.
        isTutorialFinished = Input.GetKeyDown(KeyCode.Escape) && Debug.isDebugBuild;

        //通常操作
        if (!isStarted) { return; }

        // Cleared before BattleInput is read again at the end of Update, so a press seen last
        // frame does not carry over.
        m_tutorialPlayerInput.InputClear();

        int entryNumber = 0;
        var playerUnit = playerUnitRoot.BattlePlayerUnit(entryNumber);
        var cutomePlayer = playerUnit.Player;
        var rigidbody = playerUnit.Rigidbody;
        // Replay waits until more than three packets are queued. The first four LateUpdates fill
        // the queue, and the fifth Update sees 4 and takes the oldest. After that each frame adds
        // one and removes one, so ResultApply always shows the state packed four frames earlier.
        if (m_PacketQueue.Count > 3 && rigidbody != null && cutomePlayer != null)
        {
            var packet = m_PacketQueue.Dequeue();

            playerUnit.ResultApply.AppliedPosition = packet.position;
            playerUnit.ResultApply.SetUpdateResult(
                packet.animationStateHash, packet.sequenceNumber, 0, 
                packet.velocity, 
                packet.rotation, 
                packet.run,
                packet.height,
                packet.isPhysicsInvalid
            );
        }

        //キー入力
        if (BattleInput != null)
            m_tutorialPlayerInput.InputUpdate(BattleInput);
    }

    private void FixedUpdate()
    {
        if(isTutorialFinished){return;}
        //通常操作
        if (!isStarted) { return; }
        
        // Server rules run only once CoMakeCharacter has created the stores. Downs from attacks
        // are settled first, then dash gauge and speed rate, items, stage effect areas and each
        // unit's input, and the unit root's own fixed update comes last.
        if (gameMainDataStores != null)
        {
            onDataStoresFixedUpdate();

            IRuleJudgements rule = gameMainDataStores?.RuleJudgements;
            rule.DashGauge.OnServerFixedUpdate();
            rule.SpeedrateMultiplayUpJudgement.OnFixedUpdate(rule.DashGauge, gameMainDataStores.BattleTeamStore);

            gameMainDataStores.ItemDataStore.OnServerFixedUpdate();
            gameMainDataStores.StageEffectAreaDataStore.FixedUpdateOnServer();

            // Each unit's buttons reach its skills and items, as the battle's server hands them on.
            foreach (var unit in playerUnitRoot.BattlePlayerUnits)
            {
                gameMainDataStores.SkillDataStore.OnServerInputUpdate(unit.EntryNumber, unit.SyncUseCase?.ChaseBattleInput);
                unit.PlayerItem?.ServerInputUpdate(unit.SyncUseCase?.ChaseBattleInput);
            }
        }

        playerUnitRoot?.OnFixedUpdate(true);


    }

    /// <summary>
    /// Turns the attack judgement's results into downs. LastTarget is credited to LastKiller, and
    /// every unit in TargetList is credited to SkillKiller. A null LastTarget or an empty list
    /// skips its part.
    /// </summary>
    void onDataStoresFixedUpdate()
    {

        //サーバー処理
        BattlePlayerUnit lastTarget = gameMainDataStores.RuleJudgements.Attack.LastTarget;
        if (lastTarget != null)
        {
            downPlayerByAttack(
                lastTarget,
                gameMainDataStores.RuleJudgements.Attack.LastKiller.EntryNumber
                );
        }

        List<IBattlePlayerUnit> suiTargetList = gameMainDataStores.RuleJudgements.Attack.TargetList;
        if (suiTargetList.Count > 0)
        {
            foreach (var iBPU in suiTargetList)
            {
                downPlayerByAttack(
                    iBPU,
                    gameMainDataStores.RuleJudgements.Attack.SkillKiller.EntryNumber
                    );
            }
        }
    }

    /// <summary>
    /// Asks the victim's player to go down, then registers the pair with the respawn judgement,
    /// killer entry number first and victim second.
    /// </summary>
    private void downPlayerByAttack(IBattlePlayerUnit iBPU, int killerEntryNum)
    {
        iBPU.Player.RequestDown();
        gameMainDataStores.RuleJudgements.Respawn.Entry(killerEntryNum, iBPU.EntryNumber);
    }


    private void  LateUpdate()
    {
        if(isTutorialFinished){return;}
        if (!isStarted) { return; }

        // Only entry 0 is packed and followed by the camera; it is the unit built from the Player
        // slot.
        int entryNumber = 0;
        var playerUnit = playerUnitRoot.BattlePlayerUnit(entryNumber);
        var playerObject = playerUnit.GameObject;
        var cutomePlayer = playerUnit.Player;
        var rigidbody = playerUnit.Rigidbody;
        var playerResult = playerUnit.Result;

        //データのコピー入的なもの？
        if (playerObject != null)
        {
            m_MainCamera.TargetPlayer = playerUnit;

            // MEMO:Chaseサーバ向け データのパック
            var packet = new CharaStatePacket();
            packet.animationStateHash = cutomePlayer.StateBehaviour.CurrentHash;
            packet.sequenceNumber = cutomePlayer.StateBehaviour.SequenceNo;
            // The stored position lies 1.5 units along X from the rigidbody's position; Update
            // later writes it to ResultApply.AppliedPosition.
            packet.position = rigidbody.position + new Vector3(1.5f,0f,0);
            packet.rotation = playerResult.rotation;
            packet.velocity = playerResult.velocity;
            packet.run = playerResult.run;
            packet.height = playerResult.height;
            packet.isPhysicsInvalid = playerResult.IsPhysicsInvalid;
            m_PacketQueue.Enqueue(packet);
        }
    }

    private class DummyStageBoundData : IStageBoundData
    {
        public float X => 24f;
        public float Z => 24f;
    }


    [SerializeField]
    private NetworkingStage FStage;

    private Dictionary<int, CharaDataParam> m_CharaIdList = new Dictionary<int, CharaDataParam>();

    /// <summary>
    /// Creation settings for one slot. activePlayer picks the tutorial input, self audio and key
    /// power use case instead of a CPU input. name and charaId go to the UI, and commonSkillID
    /// becomes the slot's common skill at level 1.
    /// </summary>
    public class PlayerData
    {
        public int charaId = 0;
        public bool activePlayer = false;
        public UJKAudio.SLOT audioSlot = UJKAudio.SLOT.NONE;
        public int commonSkillID = 0;
        public string name;
    }

    /// <summary>
    /// Every ChasePlayer made in CoMakeCharacter is bound to this, and FinalizeTutorial disposes it
    /// as its final step.
    /// </summary>
    private readonly CompositeDisposable m_composite = new CompositeDisposable();

    /// <summary>
    /// キャラ作成辞書
    /// </summary>
    private static Dictionary<CharacterSlot, PlayerData> charaMakeDict = new Dictionary<CharacterSlot, PlayerData>()
    {
        { CharacterSlot.Player, new PlayerData(){charaId = 1, activePlayer = true, audioSlot = UJKAudio.SLOT.Character1, commonSkillID = 8, name = "プレーヤー"} },
        { CharacterSlot.Enemy1, new PlayerData(){charaId = 2, activePlayer = false, audioSlot = UJKAudio.SLOT.Character2, commonSkillID = 8, name = "テキ1"} },
        { CharacterSlot.Ally1, new PlayerData(){charaId = 2, activePlayer = false, audioSlot = UJKAudio.SLOT.Character3, commonSkillID = 8, name = "ミカタ1"} },
        { CharacterSlot.Enemy2, new PlayerData(){charaId = 3, activePlayer = false, audioSlot = UJKAudio.SLOT.Character4, commonSkillID = 8, name = "テキ2"} },
        { CharacterSlot.Ally2, new PlayerData(){charaId = 3, activePlayer = false, audioSlot = UJKAudio.SLOT.Character5, commonSkillID = 8, name = "ミカタ2"} },
        { CharacterSlot.Enemy3, new PlayerData(){charaId = 7, activePlayer = false, audioSlot = UJKAudio.SLOT.Character6, commonSkillID = 8, name = "テキ3"} },
    };

    /// <summary>
    /// Writes the chosen master charaID into the Player slot before building. charaMakeDict is
    /// static, so the change also stays for any later instance of this component.
    /// </summary>
    private void CharaChange(int idx)
    {
        charaMakeDict[CharacterSlot.Player].charaId = m_CharaIdList[idx].charaID;
        StartCoroutine(CoMakeCharacter());
        Debug.Log($"CharaChange {m_CharaIdList[idx].charaID}");
    }

    /// <summary>
    /// Builds the tutorial over several frames in a fixed order. The loader and stage are ready
    /// before the stores, the judgements are installed before the unit root's store setup, and the
    /// units are built before skills, roles and the phase.
    /// </summary>
    private IEnumerator CoMakeCharacter()
    {
        //リセットと差分で次の演出を行う
        Release();
        // Release has just cleared isStarted, so the update methods idle while the unit root is
        // made again and found.
        FindObjectOfType<TutorialPlayerInstance>().MakeUnitRoot();
        TutoData.EventHub = GameObject.Find("TutorialEventHub").GetComponent<TutorialEventHub>();
        playerUnitRoot = FindObjectOfType<BattlePlayerUnitRoot>();

        //ステージの読み込み
        var loader = CharacterLoader.CreateInstance(null);
        // Both waits finish before any store exists: the loader must be ready for LoadAsync below,
        // and the stage must be loaded for SetStage.
        yield return loader.CoWaitForReady();
        yield return new WaitUntil(() => FStage.IsLoaded);

        //分割コルーチン開始
        gameMainDataStores = new GameMainDataStores();
        // This process is the tutorial's server.
        gameMainDataStores.ChangeServerMode();
        gameMainDataStores.SetStage(FStage, null);
        RuleJudgementSetUp(gameMainDataStores);
        yield return playerUnitRoot.CoGameMainDataStoreSetup(gameMainDataStores);
        // The root is attached to the stores only after its own setup coroutine has finished.
        gameMainDataStores.BattlePlayerUnitRoot = playerUnitRoot;

        //チュートリアルEventHubの登録
        TutoData.EventHub.SetMainDataStores(gameMainDataStores);

        TutoData.EventHub.SetInputUI(new TutorialInputUI());
        TutoData.EventHub.SetInputUIShortCut(m_tutorialPlayerInput);
        GameUIInputSender guiER = FindObjectOfType<GameUIInputSender>();

        Debug.Log($"{this.GetType()} guiER:[{guiER}]");
        // The game UI sender gets the same input UI and shortcut objects that the event hub now
        // holds.
        guiER.SetInputUI(TutoData.EventHub.PlayerInputUI, TutoData.EventHub.PlayerInputShortCut);


        //クライアント情報設定
        gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber = 0;
        int count = 6;
        for (int i = 0; i < count; i++)
        {
            // Even entries join red and odd ones blue, so 0, 2 and 4 are red and 1, 3 and 5 are
            // blue. With the slots in the order listed, Player, Ally1 and Ally2 face the three
            // enemies. The count of 6 matches the dictionary's six slots.
            if (i % 2 == 0) gameMainDataStores.BattleTeamStore.SetTeam(i, BattleTeamDefs.EntryTeam.TEAM_RED);
            else gameMainDataStores.BattleTeamStore.SetTeam(i, BattleTeamDefs.EntryTeam.TEAM_BLUE);
        }
        gameMainDataStores.BattleTeamStore.RenewTeamFriends();
        gameMainDataStores.RespawnPositionStore.SetupTeamRanking();

        gameMainDataStores.BattlePlayerForUIDataStore = new GameMasterPresenterUIDataStore(gameMainDataStores.BattleTeamStore);
        gameMainDataStores.BattlePlayerForUIDataStore.SetUiId(playerUnitRoot);

        ICpuManager cpuInputManager = gameMainDataStores.SyncStageObjects.CpuManager;
        cpuInputManager.InitializeTutorial(gameMainDataStores, gameMainDataStores.BattlePlayerUnitRoot);
        
        //CPUのAIを止める
        foreach (var cpu in cpuInputManager.CpuAgents)
        {
            // The agents stay in place but their brains are switched off, so CPU-driven units act
            // only on what their CpuInput receives.
            cpu.CpuAgentBrain.IsEnable = false;
        }
        
        // val.index is the entry number for the unit, the CPU agent, the UI slot and every use
        // case. A slot's position in the dictionary therefore decides which unit it becomes.
        foreach (var val in charaMakeDict.Select((val, index) => new { val, index }))
        {
            //キャラクターデータの取得
            CallbackReceiver<CharacterModels> chara = new CallbackReceiver<CharacterModels>();
            loader.LoadAsync(val.val.Key, val.val.Value.charaId, null, chara.Callback);

            // Waits for the model load and then for the voice load before touching the unit, so
            // characters are built one after another.
            yield return chara;

            bool isVoxLoadFinish = false;

            // ボイスロード
            UJKAudio.LoadBattleVox(val.val.Value.charaId, () => isVoxLoadFinish = true);

            yield return new WaitUntil(() => { return isVoxLoadFinish; });

            IBattlePlayerUnit playerUnit = playerUnitRoot.BattlePlayerUnit(val.index);
            var playerObject = playerUnit.GameObject;

            //クラスの作成
            Rigidbody rigidbody = playerUnit.Rigidbody;   
            IChasePlayerEffect eff = playerUnit.Effect;

            playerUnit.GameMainDataStores = gameMainDataStores;

            playerUnit.PlayerItem = new PlayerItemUseCase(val.index, gameMainDataStores);
            playerUnit.PlayerSkill = new PlayerSkillUseCase(val.index, gameMainDataStores);

            playerUnit.SpeedRate = new PlayerSpeedRate(val.index, gameMainDataStores.RuleJudgements);
            playerUnit.Dash = new PlayerDash(val.index, gameMainDataStores.RuleJudgements.DashGauge);

            playerUnit.PlayerAbility = new PlayerAbilityUseCase(val.index, gameMainDataStores);

            //ユースケースの追加
            var chaseBattleDataUseCase = new TutorialPlayerUnitCase();
            chaseBattleDataUseCase.ChaseBattleInput = m_NopInput;
            chaseBattleDataUseCase.body = playerUnit.ChaseCharaBody;
            chaseBattleDataUseCase.SpeedRate = playerUnit.SpeedRate;
            chaseBattleDataUseCase.Result = new BattlePlayerUnitResult();

            // 音管理に必要なデータを使用ケースに格納
            if (val.val.Value.activePlayer)
            {
                // Only the activePlayer slot reads m_tutorialPlayerInput and gets a key power
                // charge use case. Every other slot takes the input of the CPU agent at the same
                // index.
                chaseBattleDataUseCase.ChaseBattleInput = m_tutorialPlayerInput;
                var audioSelf = new ChasePlayerAudioSelfPlayer();
                audioSelf.charaId = val.val.Value.charaId;
                audioSelf.slot = val.val.Value.audioSlot;
                chaseBattleDataUseCase.audio = audioSelf;
                chaseBattleDataUseCase.KeyPowerCharge = new PlayerKeyPowerChargeUseCase(val.index, gameMainDataStores);
            }
            else
            {
                chaseBattleDataUseCase.ChaseBattleInput = cpuInputManager.CpuAgents[val.index].CpuInput;
                var audioOther = new ChasePlayerAudioOtherPlayer();
                audioOther.charaId = val.val.Value.charaId;
                audioOther.slot = val.val.Value.audioSlot;
                audioOther.target = playerUnit.GameObject;
                chaseBattleDataUseCase.audio = audioOther;
            }
            playerUnit.SyncUseCase = chaseBattleDataUseCase;


            //リザルト情報
            playerUnit.Result = chaseBattleDataUseCase.Result;
            // Result is the use case's own object, while ResultApply is a separate one that Update
            // fills from queued packets. Both start at the rigidbody's position.
            playerUnit.ResultApply=new BattlePlayerUnitResult();
            // 座標情報の取得
            playerUnit.Result.AppliedPosition = playerUnit.Rigidbody.position;
            playerUnit.ResultApply.AppliedPosition = playerUnit.Rigidbody.position;
            chaseBattleDataUseCase.Result.AppliedPosition = rigidbody.position;
            
            //プレイヤースキルとアイテムの本体を設定
            playerUnit.SyncUseCase.Dash = playerUnit.Dash;
            playerUnit.SyncUseCase.PlayerSkill = playerUnit.PlayerSkill;
            playerUnit.SyncUseCase.PlayerItem = playerUnit.PlayerItem;
            playerUnit.SyncUseCase.PlayerAbility = playerUnit.PlayerAbility;
            playerUnit.RunDistance = new BattlePlayerUnitRunDistance();

            ChasePlayer chasePlayer = new ChasePlayer(playerUnit);
            playerUnit.Player = chasePlayer;

            // Setup runs after the dash, skill, item and ability use cases are attached to
            // SyncUseCase, since it receives that object along with the loaded models.
            playerUnit.Player.Setup(val.val.Value.charaId, playerUnit.SyncUseCase, eff, chara.result, playerUnit.Item);
            chasePlayer.BindTo(m_composite);

            IBattlePlayerForUI battlePlayerForUI = gameMainDataStores.BattlePlayerForUIDataStore.BattlePlayerForUI(val.index);
            battlePlayerForUI.SetPlayerName(val.val.Value.name);
            battlePlayerForUI.SetCharacterId(val.val.Value.charaId);

            playerUnit.ChangeModelType(BattlePlayerUnitDefines.ModelType.Hito);
        }

        //キャラクター作成ここまで

        //スキル設定
        List<int> attackSkillIds = new List<int>();
        List<int> attackSkillLevels = new List<int>();
        List<int> commonSkillIds = new List<int>();
        List<int> commonSkillLevels = new List<int>();
        var charaMaster = MasterDataManager.GetInstance().CharaData.param;
        foreach (var item in charaMakeDict.Select((val, index) => new { val, index }))
        {
            //スキル設定

            //プレーヤーのキャラクターIDを元に必殺技を絞る
            //Param.CharaData.SkillIDs(必殺技)
            var charaData = charaMaster.FirstOrDefault(x => x.charaID == item.val.Value.charaId);
            // Every charaId in charaMakeDict needs a master row with at least one skill ID.
            // FirstOrDefault gives null for a missing row, and this access would then throw. Only
            // the first ID is used, at level 1.
            attackSkillIds.Add(charaData.skillIDs[0]);
            attackSkillLevels.Add(1);


            //プレーヤーのキャラクターIDを元に共通技を絞る（共通技は基本固定）
            //Param.CharaData.CommonSkillID
            commonSkillIds.Add(item.val.Value.commonSkillID);
            commonSkillLevels.Add(1);
        }

        for (int i = 0; i < attackSkillIds.Count; i++)
        {
            gameMainDataStores.SkillDataStore.SetSkill(
                i, 
                attackSkillIds[i], 
                attackSkillLevels[i], 
                commonSkillIds[i], 
                commonSkillLevels[i]
            );
            //アビリティ設定
            gameMainDataStores.AbilityDataStore.SetAbility(
                i, 
                0, 0, //0=なし
                0, 1,
                1, 1
            );
        }


        //ダッシュゲージ設定
        gameMainDataStores.RuleJudgements.DashGauge.ClientApply(0, false, 0);

        gameMainDataStores.BattleTeamStore.ServerChangeRole(GameConstants.Role.ONI, GameConstants.Role.HUMAN);

        // 人に変身
        ChangeModelHito();

        // サーバーからクライアント向けのコールバック

        NetworkingEventHub eventHub = FindObjectOfType<NetworkingEventHub>();
        NetworkingModulesControlEvent eventControl = eventHub.NetworkingModulesControlEventHub;
        // Subscribed only once the stores exist; FinalizeTutorial removes the same handler.
        eventControl.ServerSendAllClientsStream += onServerSendStream;

        var phase = gameMainDataStores.PhaseStore;
        // Phase server setup is the last store step, and isStarted follows right after it.
        phase.ServerSetup();

        isStarted = true;
    }

    /// <summary>
    /// Hands each server broadcast straight to the client receive event, since server and client
    /// share this process. The stream is rewound so the receiver reads from its first byte,
    /// wherever the sender left the position.
    /// </summary>
    private void onServerSendStream(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        NetworkingEventHub eventHub = FindObjectOfType<NetworkingEventHub>();
        stream.Seek(0, SeekOrigin.Begin);
        eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream.Invoke(command, stream);
    }

    // 人に変身
    private void ChangeModelHito()
    {
        unitMode = BattlePlayerUnitDefines.ModelType.Hito;
        ChangeModelType(unitMode);
    }

    private void Release()
    {
        isStarted = false;
    }

    private IChaseBattleInput BattleInput = null;

    private BattlePlayerUnitDefines.ModelType unitMode = BattlePlayerUnitDefines.ModelType.None;

    /// <summary>
    /// Only unit 0 changes model. If a StageEnvSwitcher is present, the environment follows: Hito
    /// switches to "hito", Oni to "oni", and any other type, None included, throws after the unit
    /// has already changed. With no switcher nothing throws.
    /// </summary>
    private void ChangeModelType(BattlePlayerUnitDefines.ModelType type)
    {
        playerUnitRoot.BattlePlayerUnit(0).ChangeModelType(type);
        var env = FindObjectOfType<StageEnvSwitcher>();
        if (env != null)
        {
            switch (type)
            {
                case BattlePlayerUnitDefines.ModelType.Hito:
                    env.Switch("hito");
                    break;
                case BattlePlayerUnitDefines.ModelType.Oni:
                    env.Switch("oni");
                    break;
                default:
                    throw new Exception();
            }
        }
    }

    /// <summary>
    /// Installs the server judgements plus tutorial variants for the dash gauge and check points.
    /// FixedUpdate later reads Attack and DashGauge from this set.
    /// </summary>
    void RuleJudgementSetUp(IGameMainDataStores gameMainDataStore)
    {
        //ゲーム進行判定
        gameMainDataStore.RuleJudgements.Phase = new ServerPhaseJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.Attack = new ServerAttackJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.Stun = new ServerStunJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.Respawn = new ServerRespawnJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.Role = new ServerRoleJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.ChargePoint = new ServerChargePointJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.SkillJudgement = new ServerSkillJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.AbilityJudgement = new ServerAbilityJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.ItemJudgement = new ServerItemJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.BreakableObject = new ServerBreakableObjectJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.PlayerKeyPowerRuleJudgement = new ServerPlayerKeyPowerRuleJudgement(gameMainDataStore);

        gameMainDataStore.RuleJudgements.DashGauge = new TutorialDashGaugeJudgement(gameMainDataStore);
        gameMainDataStore.RuleJudgements.CheckPoint = new TutorialCheckPointJudgement(gameMainDataStore);
    }

    /// <summary>
    /// Expects CoMakeCharacter to have run, since the stores, root and camera are used without null
    /// checks. Setting the finished flag after the root is nulled makes later Update, FixedUpdate
    /// and LateUpdate calls return before reaching it. The players' bindings are disposed last,
    /// after the stores and root.
    /// </summary>
    public void FinalizeTutorial()
    {
        // 楽曲/ボイスなどの解放
        UJKAudio.UnloadVoxBattleAll();

        NetworkingEventHub eventHub = FindObjectOfType<NetworkingEventHub>();
        NetworkingModulesControlEvent eventControl = eventHub.NetworkingModulesControlEventHub;
        eventControl.ServerSendAllClientsStream -= onServerSendStream;

        m_MainCamera.TargetPlayer = null;

        //Cpu解放
        gameMainDataStores.SyncStageObjects.CpuManager.FinalizeMng();

        gameMainDataStores.Dispose();
        gameMainDataStores = null;

        playerUnitRoot.Dispose();
        playerUnitRoot = null;

        isTutorialFinished = true;

        m_composite.Dispose();
    }
}
}
