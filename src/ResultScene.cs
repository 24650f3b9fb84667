/*
 * Runs the post-match result screen as one chain of coroutines. Start launches MainCoroutine,
 * which runs these steps in order, each waiting for the one before: setup, fade-in, team result,
 * tower floor result, personal result, missions, the card-stamp and character-unlock effects, the
 * seasonal event handlers, and finally save-and-exit. InitStepCoroutine reads the IResultInfo
 * passed as the scene argument, fills the score plates and the personal panel, records the play in
 * the stats and builds the reward object; every later step reads the fields it sets, so it must
 * run first. Values for the calling scene collect in m_sceneReturn. The shared TimerSystem limits
 * how long the team and personal screens wait for input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static BattleTeamDefs;
using ChaseGame;
using ChaseGame.Mission;
using ChaseGame.System;
using ChaseGame.Timer;
using ChaseGame.UserData;
using TestModeSkeleton;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.UI;
using static ContentsAssetLoader;
using static ChaseGame.GameConstants;
using Object = UnityEngine.Object;

/// <summary>
/// Each step re-reads the match result by casting userData.sceneArg to IResultInfo, so the scene
/// argument must stay that object for the scene's whole life.
/// </summary>
public class ResultScene : SceneStackBase
{
    /// <summary>
    /// The four score renderers split a team's MasterKeys value into a whole part and a last digit;
    /// the split is done in InitStepCoroutine.
    /// </summary>
    [SerializeField]
    private SpriteNumberRenderer scoreYourTeam = default;
    [SerializeField]
    private SpriteNumberRenderer scoreYourTeamDecimal = default;
    [SerializeField]
    private SpriteNumberRenderer scoreEnemyTeam = default;
    [SerializeField]
    private SpriteNumberRenderer scoreEnemyTeamDecimal = default;
    [SerializeField, Space]
    private ResultNextTrigger m_nextTrigger = default;
    [SerializeField]
    private ResultNextTrigger m_switchTrigger = default;
    [SerializeField]
    private ResultAcquisitionMedalEffect m_medalGetEffect = default;         // メダル獲得演出
    [SerializeField]
    private ResultAcquisitionMedalListView m_medalListView = default;        // メダル獲得リストビュー
    [SerializeField, Space]
    private float m_teamResultDuration = 30.0f;     // チームリザルトの表示秒数
    [SerializeField]
    private float m_personalResultDuration = 20.0f;	// 個人結果の表示秒数
    [SerializeField]
    private SmoothCounterView m_experienceCounter = default;                 // 経験値加算カウンター
    [SerializeField]
    private Animator m_twiceBonusEffect = default;                           // ×2ボーナス加算演出
    [SerializeField]
    private Animator m_ExpBonusEffect = default;                             // ボーナス加算演出
    [SerializeField]
    private ItemAcquisitionPopup m_itemAcquisitionPopup = default;           // アイテム取得ポップアップ
    [SerializeField]
    private Animator m_levelBonusEffect = default;                           // レベルボーナスと紐図獲得演出

    [SerializeField, Header("サブモニタ")]
    private CharacterAchievementView m_achievementView = default;
    
    [SerializeField, Header("サカサマタワー結果表示")]
    private FloorResult m_floorResult = default;
    [SerializeField]
    private GameObject[] m_normalObj = default;
    [SerializeField]
    private GameObject m_sakasamaObj = default;
    
    [SerializeField, Header("パイン獲得演出")]
    private Animator m_stampCardEffect = default;    // 限定キャラ演出用カード
    [SerializeField]
    private List<Animator> m_stampEffects = default; // カード演出で使うスタンプのアニメーター
    [SerializeField]
    private Canvas m_stampCardArea = default;        // スタンプカードのあるキャンバス開閉を制御する
    [SerializeField]
    private GetCharacter m_getCharacterEffect = default; // 獲得演出キャラの演出再生器
    [SerializeField, Header("キャラ獲得時の音声再生終了後の表示時間 [sec]")]
    private float m_acquiredCharacterDuration = 50.0f;	// キャラ獲得時の音声再生終了後の表示時間 [sec]
    [SerializeField]
    private ButtonTrigger m_skipCharacterTrigger = default;
    /// <summary>
    /// Lets the item popups in the level-reward, tower-reward and title loops be skipped before
    /// their 5-second hold ends.
    /// </summary>
    [SerializeField]
    private ButtonTrigger m_skipItemTrigger = default;   // アイテム取得のスキップ処理
    /// <summary>
    /// Receives each seasonal event's data in turn through StartResultEvent and is disposed in the
    /// final step, after the closing wipe.
    /// </summary>
    [SerializeField]
    private EventManager m_EventManager = default;          // イベント

    [Header("ミッション関連")]
    [SerializeField] private MissionWindow m_missionWindow = null;
    [SerializeField] private MissionPage m_missionPage = null;

    /// <summary>
    /// Folder passed to ContentsAssetLoader.LoadUIAsset when the draw or lose title sprite is
    /// loaded.
    /// </summary>
    private const string uiFolderPath = "Result";

    private Animator m_personalResultAnimator;      // 個人リザルトのアニメーター
    private Animator m_teamResultAnimator;          // チームリザルトのアニメーター
    private Animator m_winLoseAnimator;        		// ウィン／ロースのアニメーター
    private Animator m_levelUpAnimator;             // レベルアップ演出アニメーター
    /// <summary>
    /// Filled with your-plate and rival-plate animators in turn, so even indexes are your team's
    /// plates 1 to 3 and odd indexes are the rival's.
    /// </summary>
    private List<Animator> m_detailAnimator;         // 詳細ONOFF時のアニメーション

    private TimerSystem m_timerSystem;
    /// <summary>
    /// Found under MainCanvas during setup and opened by MatchingRankCoroutine; that step waits
    /// until it closes again.
    /// </summary>
    private ResultMatchingRank m_matchingRank;

    /// <summary>
    /// Holds the medal icons. It is preloaded during setup, shared by the medal effect and the list
    /// view, and disposed in TermStepCoroutine.
    /// </summary>
    private readonly RewardIconPool m_iconPool = new RewardIconPool();

    // リワード着脱演出用
    private Role				m_lastMyTeamRole;								// 最後のチームの役
    /// <summary>
    /// Copied from the selected character during setup; every level, achievement, voice, model and
    /// portrait lookup in this class uses it.
    /// </summary>
    private int					m_characterID				= 0;				// 値がある場合は演出する 

    // マッチング結果表示設定
    private bool m_matchingRankChangeEnable = false;

    // 1stAnniversaryイベント用
    private int m_expBonusMag = 100;

    // 画像リソース
    private ContentsAssetLoadOperator<Sprite> m_LoseSpriteAsset = null;
    // メダルプレハブ
    private ContentsAssetLoadOperator<GameObject> m_MedalPrefabAsset = null;

    // スコアプレート
    private ResultScorePlate[] m_yourScorePlates;
    /// <summary>
    /// There are three plates per side, found by name under result_team; a player's slot comes from
    /// the per-team ranking stored in m_displayedPlateAssignTable.
    /// </summary>
    private ResultScorePlate[] m_rivalScorePlates;

    // 個人リザルトデータ
    private class PersonalData
    {
        /// <summary>
        /// The player's entry from the match result; plate setup, MVP ranking and team grouping
        /// read its Team and ChargedKeyPower.
        /// </summary>
        public IResultPlayerInfo info; // ゲーム情報参照
        /// <summary>
        /// The player's position in ResultPlayerInfoList. Records are added in that order, so this
        /// is also the record's index in m_personalRecords.
        /// </summary>
        public int entryNo { get; protected set; }
        /// <summary>
        /// Final contribution score, computed against every player's pre-score. Ranking, MVP
        /// choice, the matching-rank update and ranking points all read it.
        /// </summary>
        public int ContributePoint { get; protected set; } // 貢献ポイント

        public PersonalData(IResultPlayerInfo info, int entryNo, bool isWin, int cp)
        {
            this.info = info;
            this.entryNo = entryNo;
            this.ContributePoint = cp;
        }
    }

    // メダルリスト
    private List<MedalDataParam> m_medalRewards;
    // ゲーム終了でリセットする必要のないもの
    private bool				m_useYochanBall				= false;			// ようちゃん獲得の有無
    /// <summary>
    /// Set when SystemDataManager has an ExpBonus; the magnifier is then taken from it, otherwise
    /// m_expBonusMag stays at 100.
    /// </summary>
    private bool				m_enableExpBonus			= false;			// ボーナスプレイ権利についての有無
    /// <summary>
    /// Built once during setup. ApplyBonus is called on it several times, each call giving the
    /// experience total for one ball flag and one magnifier.
    /// </summary>
    private PlayReward			m_playReward				= null;				// リワード獲得情報
    /// <summary>
    /// Entry numbers index this list directly, because it is filled in ResultPlayerInfoList order
    /// with one record per player.
    /// </summary>
    private List<PersonalData> m_personalRecords = new List<PersonalData>(); // 個人リザルトデータ
    /// <summary>
    /// This player's team. It selects the own plate list, the win/lose outcome and the rival team.
    /// </summary>
    private GameConstants.Team		    m_selfTeam;					// 自分チームの色

    private ContentsAssetLoadOperator<CharacterImageDataset> m_charaDataAop = null;

    /// <summary>
    /// Entry number chosen by the MVP ordering during setup; it is compared with
    /// m_selfPlayerEntryNumber to decide badges, portrait face and the mvp flag.
    /// </summary>
    private int m_bestPlayerEntryNumber; // MVP選手エントリ番号
    private int m_selfPlayerEntryNumber; // 自分エントリ番号
    /// <summary>
    /// Assigned to userData.sceneReturn during setup, so keys added later are seen by the caller.
    /// Dictionary.Add throws on a repeated key, so each key is added only once.
    /// </summary>
    private Dictionary<string, object> m_sceneReturn = new Dictionary<string, object>();

    /// <summary>
    /// Shows progress within the current level, from 0 to 1; it is found by path during setup and
    /// animated by GainExpCoroutine.
    /// </summary>
    private Slider m_personalExperienceGauge = null;
    private TMPro.TMP_Text m_levelLabel = null;
    private readonly ItemIconPool m_itemIconPool = new ItemIconPool();

    /// <summary>
    /// Set by the async load callback, so it can still be null when the scene ends; that is why
    /// TermStepCoroutine uses a null-conditional Dispose.
    /// </summary>
    private CharacterModels m_characterModels = null;

    /// <summary>
    /// Maps an entry number to its plate slot within its team, and to that team. The tuple element
    /// named entry actually holds the slot index, which is used to index m_yourScorePlates or
    /// m_rivalScorePlates.
    /// </summary>
    private Dictionary<int, (int entry, GameConstants.Team team)> m_displayedPlateAssignTable;
    
    /// <summary>
    /// Taken from m_nextTrigger during setup; each waiting step turns its "play" bool on while
    /// input is accepted and off afterwards.
    /// </summary>
    private Animator m_nextButtonAnimator;

    void Start()
    {
        // The whole screen runs inside this one coroutine, so destroying the object or stopping it
        // ends every remaining step.
        StartCoroutine(MainCoroutine());
    }

    /// <summary>
    /// メインコルーチン
    /// </summary>
    private IEnumerator MainCoroutine()
    {
        // Setup must finish first: later steps read the plates, animators, reward object and entry
        // numbers it prepares.
        yield return StartCoroutine(InitStepCoroutine());       // 初期化処理
        yield return StartCoroutine(FadeinStepCoroutine());     // フェードイン
        yield return StartCoroutine(TeamResultStepCoroutine()); // チームリザルト
        // Returns at once unless the selected mode is SAKASAMA_TOWER.
        yield return StartCoroutine(SakasamaResultCoroutine()); // サカサマタワーリザルト
        yield return StartCoroutine(PersonalResultStepCoroutine()); // 個人リザルト
        yield return StartCoroutine(MissionResult()); // ミッションリザルト
        yield return StartCoroutine(PineStampCardCoroutine());  // パインスタンプ完成演出
        yield return StartCoroutine(FirstAnniversartGetSpChatCoroutine());  // 1stAnniversaryイベント：バナー画像（spチャット）コメント入手演出
        yield return StartCoroutine(UnlockCharacterCoroutine());    // 1stAnniversaryイベント：限定キャラ解放演出

        // ここからイベント処理
        // ハッピーフラワーイベント
        yield return StartCoroutine(TsubakiEventCoroutine());
        // トレジャーイベント
        yield return StartCoroutine(TreasureEventCoroutine());
        // ウエディングイベント
        yield return StartCoroutine(WeddingEventCoroutine());
        // かきごおりイベント
        yield return StartCoroutine(KakigoriEventCoroutine());
        // 夏祭りイベント
        yield return StartCoroutine(MatsuriEventCoroutine());
        // アイドル
        yield return StartCoroutine(IdolEventCoroutine());
        // ハロウィン
        yield return StartCoroutine(HalloweenEventCoroutine());
        // よっちゃんど
        yield return StartCoroutine(YocchandoEventCoroutine());
        // クリスマスビンゴ
        yield return StartCoroutine(ChristmasBingoCoroutine());


        // Runs after every event step, so saving, wipes and resource releases happen only after
        // all effects have played.
        yield return StartCoroutine(TermStepCoroutine());
    }
    /// <summary>
    /// Hides the base method with new and calls it first. It releases the title sprite, the medal
    /// prefab handle and the item icon pool; the character dataset, the medal icon pool and the
    /// models are released in TermStepCoroutine instead.
    /// </summary>
    private new void OnDestroy()
    {
        base.OnDestroy();

        // The sprite handle is created only for a draw or a loss; after a win it stays null.
        if(m_LoseSpriteAsset != null)
        {
            m_LoseSpriteAsset.Release();
            m_LoseSpriteAsset = null;
        }

        // メダルプレハブの開放
        if (m_MedalPrefabAsset != null)
        {
            m_MedalPrefabAsset.Release();
            m_MedalPrefabAsset = null;
        }

        // The item icon pool is used by the level-reward, title, tower-reward and sp-chat popups,
        // and is released only here.
        m_itemIconPool.Dispose();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private IEnumerator InitStepCoroutine()
    {
        // Unloads the character-select voice set, then loads the selected character's voices. Each
        // load is awaited through its completion callback, so the level-up voice in
        // GainExpCoroutine has data when it plays.
        bool isVoxUnloadFinish = false;
        UJKAudio.UnloadVoxLabel(
            "CharacterSelect",
            () => {
                isVoxUnloadFinish = true;
            });

        yield return new WaitUntil(() => { return isVoxUnloadFinish; });

        bool isVoxLoadFinish = false;
        UJKAudio.LoadVox(
            XrpcDataManager.Instance.UserCustomize.SelectCharacterID,
            () => {
                isVoxLoadFinish = true;
            });

        yield return new WaitUntil(() => { return isVoxLoadFinish; });

        // The cast throws if the scene argument is not an IResultInfo. ListIndexClientPlayer picks
        // this cabinet's player out of the result list.
        var resultInfo = (IResultInfo)userData.sceneArg;
        m_selfPlayerEntryNumber = resultInfo.ListIndexClientPlayer;
        var myResultPlayerInfo = resultInfo.ResultPlayerInfoList.ElementAtOrDefault(m_selfPlayerEntryNumber);
        m_selfTeam = myResultPlayerInfo.Team;
        userData.sceneReturn = m_sceneReturn;

        UJKAudio.PlayMenuBgm("BGM_RESULT1");

        // TitleMasterTalbleの内容コピー
        var titleMasterTable = MasterDataManager.GetInstance().Shogo;
        // Builds one title record per player in list order, so titleRecords can be indexed by
        // entry number when the plates are set up.
        var titleRecords = resultInfo.ResultPlayerInfoList.Select(player => {
            var titleID = player.TitleId;
            return titleMasterTable.GetShogoData(titleID);
        }).ToList();
        
        // These lookups depend on fixed child names in the prefab; if one is renamed, setup stops
        // with a null reference.
        var mainCanvas = transform.Find("MainCanvas");
        var winObj = mainCanvas.Find("bg_win").gameObject;
        var loseObj = mainCanvas.Find("bg_lose").gameObject;
        var drawObj = mainCanvas.Find("bg_draw").gameObject;
        var winLose = mainCanvas.Find("win_lose/text").GetComponent<Image>();
        var rTeam = mainCanvas.Find("result_team").transform;
        var personalResult = mainCanvas.Find("result_personal").transform;
        m_timerSystem = transform.Find("TimerSystem").GetComponent<TimerSystem>();
        m_winLoseAnimator = mainCanvas.Find("win_lose").GetComponent<Animator>();
        m_teamResultAnimator = rTeam.GetComponent<Animator>();
        m_personalResultAnimator = personalResult.GetComponent<Animator>();
        m_levelUpAnimator = mainCanvas.Find("level_up").GetComponent<Animator>();
        m_matchingRank = mainCanvas.Find("matching_rank").GetComponent<ResultMatchingRank>();
        m_nextButtonAnimator = m_nextTrigger.GetComponent<Animator>();

        m_characterID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
        m_personalExperienceGauge = transform.Find("MainCanvas/result_personal/data/exp_gauge").GetComponent<Slider>();
        m_levelLabel = transform.Find("MainCanvas/result_personal/data/character_lv").GetComponent<TMPro.TextMeshProUGUI>();


        {
            // For a draw or a loss, the title image's sprite is replaced when the matching texture
            // finishes loading; a win keeps the sprite already on the Image. Each case also plays
            // its gimmick and shows only its own background.
            var battleSettlement = resultInfo.GetBattleSettlement(m_selfTeam);
            switch (battleSettlement)
            {
                case BattleSettlement.DRAW:
                    GimmickManager.Instance.PlayGimmick(GimmickPattern.RESULT_DRAW);
                    m_LoseSpriteAsset = ContentsAssetLoader.LoadUIAsset<Sprite>(uiFolderPath, "Textures/Main/ui_result_draw.png");
                    // The callback assigns the sprite whenever the load completes, which can be
                    // after this coroutine has moved on.
                    m_LoseSpriteAsset.completed += (_obj) => {
                        winLose.sprite = _obj.result2;
                    };

                    winObj.SetActive(false);
                    loseObj.SetActive(false);
                    drawObj.SetActive(true);
                    break;

                case BattleSettlement.WIN:
                    GimmickManager.Instance.PlayGimmick(GimmickPattern.RESULT_WIN);
                    winObj.SetActive(true);
                    loseObj.SetActive(false);
                    drawObj.SetActive(false);
                    break;

                case BattleSettlement.LOSE:
                    GimmickManager.Instance.PlayGimmick(GimmickPattern.RESULT_LOSE);
                    m_LoseSpriteAsset = ContentsAssetLoader.LoadUIAsset<Sprite>(uiFolderPath, "Textures/Main/ui_result_lose.png");
                    m_LoseSpriteAsset.completed += (_obj) => {
                        winLose.sprite = _obj.result2;
                    };

                    winObj.SetActive(false);
                    loseObj.SetActive(true);
                    drawObj.SetActive(false);
                    break;
            }
        }
        
        
        // cpList is a deferred query, so every ToArray call below runs GetContributionPreScore
        // again for all players. Each final score is computed against that full array.
        var cpList = resultInfo.ResultPlayerInfoList.Select(_item => _item.GetContributionPreScore());
        // Builds one PersonalData per player, with the loop index as its entry number.
        for (int p = 0, cn = resultInfo.ResultPlayerInfoList.Count; p < cn; ++p)
        {
            var refInfo = resultInfo.ResultPlayerInfoList[p];
            var isWin = resultInfo.GetBattleSettlement(refInfo.Team) == BattleSettlement.WIN;
            var cp = refInfo.GetContributionScore(cpList.ToArray());
            var info = new PersonalData(refInfo, p, isWin, cp);           // 個人リザルトデータ作成
            m_personalRecords.Add(info);                                  // 個人リザルトデータのリストに登録
        }

        // The caller receives this player's final contribution score under the key
        // ContributePoint.
        m_sceneReturn.Add("ContributePoint" , m_personalRecords[m_selfPlayerEntryNumber].ContributePoint);
        // Team enum values are used directly as indexes into the per-team arrays TeamRoles,
        // MasterKeys and EscapeBlockCount.
        int team = (int)myResultPlayerInfo.Team;
        int rivalTeam = (int)myResultPlayerInfo.Team.GetRivalTeam();
        m_lastMyTeamRole = resultInfo.TeamRoles[team]; // チームRole取得
        var myRivalTeamRole = resultInfo.TeamRoles[rivalTeam];

        // A key value of 123 shows as 12 in the main renderer and 3 in the decimal renderer; the
        // rival's value is split the same way.
        scoreYourTeam.Number = resultInfo.MasterKeys[team] / 10;            // チームスコア取得
        scoreYourTeamDecimal.Number = resultInfo.MasterKeys[team] % 10;     // チームスコア取得小数点以下
        scoreEnemyTeam.Number = resultInfo.MasterKeys[rivalTeam] / 10;      // チームスコア取得
        scoreEnemyTeamDecimal.Number = resultInfo.MasterKeys[rivalTeam] % 10; // チームスコア取得小数点以下

        // スコアプレートアセットの取得
        m_yourScorePlates = new ResultScorePlate[3];
        // There are exactly three plates per side, so each team may contribute at most three
        // records to the Init loops below.
        m_rivalScorePlates = new ResultScorePlate[3];
        m_detailAnimator = new List<Animator>();
        for (int i = 0; i < 3; ++i)
        {
            m_yourScorePlates[i] = rTeam.Find($"score_your_team/score_plate_your_{i+1}").GetComponent<ResultScorePlate>();
            m_rivalScorePlates[i] = rTeam.Find($"score_enemy_team/score_plate_enemy_{i+1}").GetComponent<ResultScorePlate>();
            // Animators are added as your/rival pairs; TeamResultStepCoroutine relies on this
            // order when it treats even indexes as your plates.
            m_detailAnimator.Add(m_yourScorePlates[i].GetComponent<Animator>());
            m_detailAnimator.Add(m_rivalScorePlates[i].GetComponent<Animator>());
        }

        //MVPの決定
        var bestPlayerOwner = m_personalRecords.Enumerate()
            .OrderByDescending(e => e.Item2.ContributePoint)
            .ThenBy(e => resultInfo.GetBattleSettlement(e.Item2.info.Team) == BattleSettlement.WIN ? 0 : 1)
            .ThenByDescending(e => e.Item2.info.ChargedKeyPower)
            .ThenBy(e => e.Item2.entryNo)
            .FirstOrDefault();
        // MVP order is highest contribution first, then players on a winning team, then higher
        // ChargedKeyPower, then lower entry number. For two players tied at 500 points, the one
        // whose team won is chosen; if both won, the one with more key power. Item1 is the
        // record's list position, which equals its entry number.
        m_bestPlayerEntryNumber = bestPlayerOwner.Item1;

        // Ranks each team for plate placement by contribution (highest first), then key power
        // (highest first), then entry number. Each element is (entry number, is self, record).
        // Unlike the MVP order, winning does not count here.
        var displayedPlateAssignTable = m_personalRecords.Enumerate()
            .GroupBy(e => e.Item2.info.Team).ToDictionary(e => e.Key,
                e => e.OrderByDescending(x => x.Item2.ContributePoint)
                    .ThenByDescending(a => a.Item2.info.ChargedKeyPower)
                    .ThenBy(b => b.Item1)
                    .Select((c, index) => (c.Item1, (c.Item1 == m_selfPlayerEntryNumber), c.Item2)).ToList());
        
        // Flattens the per-team lists into entry number → (slot, team). If a team is ranked as
        // entries 4, 1, 5, then entry 4 maps to slot 0, entry 1 to slot 1 and entry 5 to slot 2.
        m_displayedPlateAssignTable = displayedPlateAssignTable.SelectMany(e =>
        {
            var team = e.Key;
            return e.Value.Select((v, index) => (v.Item1, team, index));
        }).ToDictionary(e => e.Item1, e => (index: e.Item3, team: e.Item2));

        // 詳細非表示機能に必要な情報はここで揃う
        var hideNameFlag = XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember();
        
        // シークレットサカサマタワーかどうか
        SakasamaTowerParam towerParam = null;
        // Outside tower mode towerParam stays null. In tower mode, the played floor's parameters
        // are passed to every plate.
        if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA_TOWER)
        {
            towerParam = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(resultInfo.SakasamaResult.FloorID);
        }

        // Both teams need at least one record, because the dictionary indexer throws when a team
        // key is missing.
        var userTeamRecords = displayedPlateAssignTable[m_selfTeam];
        for (int userPlayer = 0; userPlayer < userTeamRecords.Count; userPlayer++)
        {
            var item = userTeamRecords.ElementAtOrDefault(userPlayer);

            var shogoData = titleRecords.ElementAtOrDefault(item.Item1);
            
            // Init receives the player's info, the team's role, the contribution, the is-self
            // flag, the title, the name-hiding setting, the entry number, true for the own side,
            // and the tower parameters.
            m_yourScorePlates[userPlayer].Init(
                item.Item3.info, 
                m_lastMyTeamRole, 
                item.Item3.ContributePoint,
                item.Item2,
                shogoData,
                hideNameFlag,
                item.Item1,
                true,
                towerParam);
        }

        // The rival plates are filled the same way, using the rival's role and false for the
        // own-side flag.
        var rivalTeam1 = m_selfTeam.GetRivalTeam();
        var rivalTeamRecords = displayedPlateAssignTable[rivalTeam1];
        for (int rivalPlayer = 0; rivalPlayer < rivalTeamRecords.Count; rivalPlayer++)
        {
            var item = rivalTeamRecords.ElementAtOrDefault(rivalPlayer);
            
            var shogoData = titleRecords.ElementAtOrDefault(item.Item1);
            
            m_rivalScorePlates[rivalPlayer].Init(
                item.Item3.info, 
                myRivalTeamRole, 
                item.Item3.ContributePoint,
                item.Item2,
                shogoData,
                hideNameFlag,
                item.Item1,
                false,
                towerParam);
        }

        // When another player is MVP, that player's badge is turned on here; when this player is
        // MVP, the badge is left to CoMpv on the team screen. Any exception from the lookup or the
        // plate call is caught and ignored, so in that case no badge appears.
        if (m_bestPlayerEntryNumber != m_selfPlayerEntryNumber)
        {
            try
            {
                var index =  m_displayedPlateAssignTable[m_bestPlayerEntryNumber];
                if (index.team == m_selfTeam)
                {
                    m_yourScorePlates[index.entry].ShowBestPlayerBadge(true);
                }
                else
                {
                    m_rivalScorePlates[index.entry].ShowBestPlayerBadge(true);
                }
            }
            catch
            {
                
            }
        }

        {
            // メダルデータを取得
            var medalList = MedalJudger.GetResultMedalList(resultInfo);
            // The medal list is kept for the personal screen's medal effect and the icon preload
            // below.
            m_medalRewards = medalList;

            var characterImage = personalResult.Find("character").GetComponent<CharacterImage>();

            // The caller receives the medal list as is, under the key medals.
            m_sceneReturn.Add("medals", medalList);
            
            // A draw counts as not winning when the portrait is chosen.
            var isWin = resultInfo.GetBattleSettlement(m_selfTeam) == BattleSettlement.WIN;
            var variation = CharaSpriteVariation.NORMAL;
            var faceSkin = CharacterImage.FaceType.NORMAL;
            // Only the IT role has a win pose. As IT, a win uses the WIN sprite set, with a
            // winning face only for the MVP, and a loss uses the normal set with a losing face.
            // Other roles use the LEADER set, with a face that follows the outcome.
            if (m_lastMyTeamRole == Role.IT)
            {
                if (isWin)
                {
                    variation = CharaSpriteVariation.WIN;
                    faceSkin = m_bestPlayerEntryNumber != m_selfPlayerEntryNumber ? CharacterImage.FaceType.NORMAL : CharacterImage.FaceType.WIN;
                }
                else
                {
                    variation = CharaSpriteVariation.NORMAL;
                    faceSkin = CharacterImage.FaceType.LOSE;
                }
            }
            else
            {
                variation = CharaSpriteVariation.LEADER;
                faceSkin = isWin ? CharacterImage.FaceType.WIN : CharacterImage.FaceType.LOSE;
            }

            // The coroutine yields on the dataset load, so the image is set only once the resource
            // is ready; the handle is released in TermStepCoroutine.
            m_charaDataAop = ContentsAssetLoader.LoadCharaImageDataset(
                m_characterID,
                variation);
            yield return m_charaDataAop;
            characterImage.SetDataset(m_charaDataAop.resource);
            characterImage.faceType = faceSkin;

            // One YOCHANTAMA item is used when the player owns at least one and the character is
            // not at max level. m_useYochanBall turns on only if DecreaseItemNum reports success.
            bool reachLimitLevel = XrpcDataManager.Instance.CharaCustomize.IsLevelMax(m_characterID);																				   
            UserPossessionData possession = XrpcDataManager.Instance.PossessionData;
            var yochanIdentifier = ConsumeItemSupport.ToIdentifier(ConsumeItemID.YOCHANTAMA);
            int yochanItemNum = possession.GetItemNum(yochanIdentifier);
            if (0 < yochanItemNum && !reachLimitLevel)
            {
                if (possession.DecreaseItemNum(yochanIdentifier, 1))
                {
                    m_useYochanBall = true;
                }
            }

            // 経験値ブーストを取得
            if (SystemDataManager.Instance.ExpBonus != null)
            {
                // The time-limited bonus replaces the default magnifier of 100 with the configured
                // expMag.
                m_enableExpBonus = true;
                m_expBonusMag = SystemDataManager.Instance.ExpBonus.expMag;
            }

            // The reward is built from the result, the medals, this player's info, this player's
            // final contribution and the selected mode.
            m_playReward = new PlayReward(resultInfo,
                                            medalList,
                                            myResultPlayerInfo,
                                            myResultPlayerInfo.GetContributionScore(cpList.ToArray()),
                                            XrpcDataManager.Instance.UserCustomize.SelectMode);

            // This total already includes the ball and time bonuses, and the caller receives it as
            // Exp; the personal screen later counts up to the same figure in stages.
            int previewGainedExperience = m_playReward.ApplyBonus(m_useYochanBall, m_expBonusMag);
            m_sceneReturn.Add("Exp", previewGainedExperience);

            TMPro.TextMeshProUGUI personalScoreText = personalResult.Find("data/personal_score").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI personalName = personalResult.Find("data/character_name").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countKill = personalResult.Find("data/count_kill").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countAssistBig = personalResult.Find("data/count_assist_big").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countAssistSmall = personalResult.Find("data/count_assist_small").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countDead = personalResult.Find("data/count_dead").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countKeyBig = personalResult.Find("data/count_key_big").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countKeySmall = personalResult.Find("data/count_key_small").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countChain = personalResult.Find("data/count_chain").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI countTime = personalResult.Find("data/count_time").GetComponent<TMPro.TextMeshProUGUI>();

            // Every count on the personal panel goes through ReplaceToWideNumber before it is
            // displayed.
            personalScoreText.text = myResultPlayerInfo.GetContributionScore(cpList.ToArray()).ReplaceToWideNumber();
            if(m_experienceCounter) m_experienceCounter.Reset(m_playReward.BasicExperience);
            personalName.text = myResultPlayerInfo.Name;
            countKill.text = myResultPlayerInfo.KillGetterCount.ReplaceToWideNumber();
            // The assist count and ChargedKeyPower are each shown as a whole part and a last
            // digit; an assist count of 35 shows as 3 and 5.
            countAssistBig.text = (myResultPlayerInfo.AssistKillCount / 10).ReplaceToWideNumber();
            countAssistSmall.text = (myResultPlayerInfo.AssistKillCount % 10).ReplaceToWideNumber();
            countDead.text = myResultPlayerInfo.DownCount.ReplaceToWideNumber();
            int intBigKey = myResultPlayerInfo.ChargedKeyPower / 10;
            int intSmallKey = myResultPlayerInfo.ChargedKeyPower % 10;
            countKeyBig.text = intBigKey.ReplaceToWideNumber();
            countKeySmall.text = intSmallKey.ReplaceToWideNumber();
            countChain.text = myResultPlayerInfo.ChainCount.ReplaceToWideNumber();
            // DangerPoint is floored before display, so 12.9 shows as 12.
            countTime.text = Mathf.FloorToInt(myResultPlayerInfo.DangerPoint).ReplaceToWideNumber();

            // メダル表示に必要なアイコンをプリロードする
            yield return StartCoroutine(m_iconPool.Preload(m_medalRewards));

            if (m_medalGetEffect)
            {
                m_medalGetEffect.IconPool = m_iconPool;
            }

            if (m_medalListView)
            {
                m_medalListView.IconPool = m_iconPool;
            }

            // Snapshot taken before AddPlay, so it can be compared with the updated achievement
            // afterwards; null means this character had no record yet.
            var achievement = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(m_characterID);			// 獲得したチャンピオンマークの取得
            bool isAllChara = false;
            bool isMVP = false;
            // A settlement that matches none of the three cases leaves winType as INVALID.
            var winType = WINTYPE.INVALID;
            switch (resultInfo.GetBattleSettlement(m_selfTeam))
            {
                case BattleSettlement.WIN:
                    winType = WINTYPE.WIN;
                    break;
                case BattleSettlement.LOSE:
                    winType = WINTYPE.LOSE;
                    break;
                case BattleSettlement.DRAW:
                    winType = WINTYPE.DRAW;
                    break;
            }

            var getMedal = new List<string>();
            foreach (var refData in medalList)
            {
                getMedal.Add(refData.medalID);
            }

            //MVP取れたかチェックする
            isMVP = m_selfPlayerEntryNumber == m_bestPlayerEntryNumber;

            //全キャラでやったか確認する
            isAllChara = !resultInfo.ResultPlayerInfoList.Any(e => e.CharacterId != myResultPlayerInfo.CharacterId);

            // Records this play in the stats. It must come after the achievement snapshot above
            // and before GetAchievementByCharacter is read again below; otherwise the update flags
            // cannot see any change.
            XrpcDataManager.Instance.StatsData.AddPlay(
                                            XrpcDataManager.Instance.UserCustomize.SelectMode,
                                            resultInfo.StageId,
                                            m_characterID,
                                            winType,
                                            getMedal.ToArray(),
                                            isMVP,
                                            myResultPlayerInfo.KillGetterCount,
                                            myResultPlayerInfo.AssistKillCount,
                                            myResultPlayerInfo.DownCount,
                                            resultInfo.KeyPowertGetCount,
                                            myResultPlayerInfo.ChainCount,
                                            myResultPlayerInfo.ShutterDestroyedCount,
                                            myResultPlayerInfo.ShutterHitCount,
                                            myResultPlayerInfo.KillGetter3ComboCount,
                                            resultInfo.EscapeBlockCount[(int)myResultPlayerInfo.Team],
                                            isAllChara,
                                            resultInfo.ChatCount,
                                            myResultPlayerInfo.WarpCount,
                                            myResultPlayerInfo.JumpPointCount,
                                            resultInfo.MainSkillToKill,
                                            resultInfo.MainAbilityCount,
                                            myResultPlayerInfo.RunDistance,
                                            myResultPlayerInfo.DangerPoint
                                            );


            // These keys, along with ContributePoint, medals and Exp, are what the calling scene
            // reads back from sceneReturn.
            m_sceneReturn.Add("StageId", resultInfo.StageId);

            m_sceneReturn.Add("IsAllChara", isAllChara);
            m_sceneReturn.Add("mvp", isMVP);
            m_sceneReturn.Add("mvpEntryNumber", m_bestPlayerEntryNumber);
            
            // By the portrait logic above, a NORMAL or WIN variation means the role was IT, so
            // this picks the IT accessory count; any other variation picks LEADER.
            bool isUseItRole = variation == CharaSpriteVariation.NORMAL || variation == CharaSpriteVariation.WIN;
            var updatedAchievement = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(m_characterID);
            var roleScore = XrpcDataManager.Instance.PossessionData.GetAccessaryPossesionCountSliceChara(m_characterID, isUseItRole ? Role.IT : Role.LEADER);
            if (m_achievementView)
            {
                // Each flag is true when there was no earlier record or the count went up; for
                // example, 9 wins before and 10 after sets isWinUpdate.
                bool isWinUpdate = achievement == null || achievement.win < updatedAchievement.win;
                bool isMvpUpdate = achievement == null || achievement.mvp < updatedAchievement.mvp;
                bool isKillUpdate = achievement == null || achievement.kill < updatedAchievement.kill;
                m_achievementView.Apply(updatedAchievement, roleScore, isWinUpdate, isMvpUpdate, isKillUpdate);                
                // Holds the medal counts from before the play, keyed by id; it is empty when there
                // was no earlier record or medal list.
                var beforeMedals = achievement?.medal?.ToDictionary(e => e.id, e => e.count) ?? new Dictionary<string, long>();
                foreach (var m in updatedAchievement.medal) 
                {
                    var medalView = m_achievementView.Get(m.id);
                    if(medalView == null)continue;
                    medalView.IsUnlocked = true;
                    // A medal is marked as new when its count was 0 before and is above 0 now, or
                    // when it did not appear before at all; a medal that goes from 3 to 4 is
                    // unlocked but not marked.
                    if (beforeMedals.TryGetValue(m.id, out var c))
                    {
                        if (c == 0 && m.count > 0)
                        {
                            medalView.IsMarked = true;
                        }
                        else
                        {
                            medalView.IsMarked = false;
                        }
                    }
                    else
                    {
                        medalView.IsMarked = true;
                    }
                }
            }
    
            // In tower mode the normal result objects are hidden and the tower object is shown
            // instead.
            if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA_TOWER)
            {
                foreach (var obj in m_normalObj)
                {
                    obj.SetActive(false);
                }
                m_sakasamaObj.SetActive(true);
            }
            
            // The floor result is initialised in every mode, not only in the tower.
            yield return m_floorResult.Init();
            
            CharacterModelCustomize param = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(m_characterID);

            // The model arrives through the callback, which may run after this method ends; until
            // then m_characterModels is null.
            var factory = CharacterLoader.CreateInstance();
            factory.LoadAsync(CharacterSlot.RESULT_SCENE, m_characterID, param, (instance) =>
            {
                m_characterModels = instance;
                m_characterModels.ChangeLayer("UIPlayerModel");
                m_characterModels.Activate(m_lastMyTeamRole, false);
            });
        }
        
        if (m_itemAcquisitionPopup) m_itemAcquisitionPopup.ItemIconPool = m_itemIconPool;

        // The stamp card canvas stays hidden until PineStampCardCoroutine turns it on.
        if (m_stampCardArea)
        {
            m_stampCardArea.enabled = false;
        }
        
        // The mission window is set up here, before MissionResult opens it.
        yield return m_missionWindow.SetupWindow();

        // Rank changes are shown unless the game config hides them; isMatchingRankChangeEnable
        // reads this flag.
        m_matchingRankChangeEnable = !SystemDataManager.Instance.GameConfig.hideMatchingRank;
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    private IEnumerator FadeinStepCoroutine()
    {
        // Removes the wipe covering every screen region, then waits until all regions have
        // finished.
        SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.ALL);
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);
    }

    /// <summary>
    /// チーム間結果演出
    /// </summary>
    private IEnumerator TeamResultStepCoroutine()
    {
        // 演出タイマー開始
        m_timerSystem.StartTimer(m_teamResultDuration);

        // 演出アニメーションの再生
        m_teamResultAnimator.SetTrigger("in");
        // The team screen's timer started just above; the win/lose banner and the team panel enter
        // together.
        m_winLoseAnimator.SetTrigger("in");

        var resultInfo = (IResultInfo)userData.sceneArg;

        ChaseGame.SakasamaTowerParam towerParam = null;
        // Counts one solo or archives play toward missions each time a result is shown.
        switch (XrpcDataManager.Instance.UserCustomize.SelectMode)
        {
            case GameConstants.Mode.SOLO_MODE:
                XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.SOLO_PLAY, 1);
                break;
            case GameConstants.Mode.ARCHIVES:
                XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.ARCHIVES_PLAY, 1);
                break;
        }
        if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SAKASAMA_TOWER)
        {
            towerParam = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(resultInfo.SakasamaResult.FloorID);
        }
        
        // In the tower mode where the wolf team goes out, your second and third plates are set
        // empty; index 0 and all rival plates follow the saved display mode.
        if (towerParam != null && towerParam.specialMode == SakasamaTowerParam.SPECIAL_TYPE.PLAY_WOLF_TEAM_OUT_MODE)
        {
            for (int i = 0; i < m_detailAnimator.Count; i++)
            {
                // i%2 < 1 holds for even indexes; leaving out 0 keeps 2 and 4, which are your
                // second and third plates.
                if (i%2 < 1 && i != 0)
                {
                    m_detailAnimator[i].SetBool("empty", true);
                }
                else
                {
                    switch (XrpcDataManager.Instance.UserCustomize.ResultShow)
                    {
                        case ResultShowMode.SIMPLE:
                            m_detailAnimator[i].SetBool("detail", false);
                            m_detailAnimator[i].Play("score_plate_idle", 0);
                            break;
                        case ResultShowMode.DETAIL:
                            m_detailAnimator[i].SetBool("detail", true);
                            m_detailAnimator[i].Play("score_plate_loop", 0);
                            break;
                    }
                }
            }
        }
        else
        {
            // Every plate starts in the saved display mode, playing its idle state for simple and
            // its loop state for detail.
            switch (XrpcDataManager.Instance.UserCustomize.ResultShow)
            {
                case ResultShowMode.SIMPLE:
                    foreach (var detailAnim in m_detailAnimator)
                    {
                        detailAnim.SetBool("detail", false);
                        detailAnim.Play("score_plate_idle", 0);
                    }

                    break;
                case ResultShowMode.DETAIL:
                    foreach (var detailAnim in m_detailAnimator)
                    {
                        detailAnim.SetBool("detail", true);
                        detailAnim.Play("score_plate_loop", 0);
                    }

                    break;
            }
        }

        // Runs alongside this step: when this player is MVP, it calls ShowBestPlayerBadge(false)
        // on their own plate after one second.
        StartCoroutine(CoMpv());

        // Input is accepted only after the team panel has reached its loop state.
        yield return new WaitUntil(() => { return m_teamResultAnimator.GetCurrentAnimatorStateInfo(0).IsName("result_team_loop"); });

        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", true);
        }

        // Decide input is on only while this screen waits, and is turned off again after the loop;
        // the other waits in this class pair these calls the same way.
        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
        // The loop ends on timeout, on decide input or on the next trigger. The coin input or the
        // switch trigger flips detail mode and stores the choice in ResultShow, so later result
        // screens start in it.
        while (!m_timerSystem.IsFinish)
        {
            if (UJKIO.IsDecideTrigger() || m_nextTrigger.IsTriggerNext)
            {
                break;
            }

            if (UJKIO.IsTrigger(BooleanInputType.COIN) || m_switchTrigger.IsTriggerNext)
            {
                UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                switch (XrpcDataManager.Instance.UserCustomize.ResultShow)
                {
                    case ResultShowMode.SIMPLE:
                        foreach (var detailAnim in m_detailAnimator)
                        {
                            // Only the detail bool changes here, without the Play call used when
                            // the step begins.
                            detailAnim.SetBool("detail", true);
                        }
                        XrpcDataManager.Instance.UserCustomize.ResultShow = ResultShowMode.DETAIL;
                        break;
                    case ResultShowMode.DETAIL:
                        foreach (var detailAnim in m_detailAnimator)
                        {
                            detailAnim.SetBool("detail", false);
                        }
                        XrpcDataManager.Instance.UserCustomize.ResultShow = ResultShowMode.SIMPLE;
                        break;
                }
            }
            yield return null;			// 1Frame待つ
        }

        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", false);
        }

        // The confirm sound plays whether the screen ended by input or by timeout.
        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
    }
    
    /// <summary>
    /// Does nothing unless this player is the MVP.
    /// </summary>
    private IEnumerator CoMpv()
    {
        if (m_selfPlayerEntryNumber == m_bestPlayerEntryNumber)
        {
            yield return new WaitForSeconds(1.0f);
            // Any exception from the lookup or the plate call is caught and ignored.
            try
            {
                var index =  m_displayedPlateAssignTable[m_bestPlayerEntryNumber];
                m_yourScorePlates[index.entry].ShowBestPlayerBadge(false);
            }
            catch
            {
                
            }
        }
    }
    
    /// <summary>
    /// Plays the personal screen: medal gains, ball bonus, time bonus, experience and levels, then
    /// the rank change. After that it waits for input or the timer.
    /// </summary>
    private IEnumerator PersonalResultStepCoroutine()
    {
        // 演出タイマー開始
        m_timerSystem.StartTimer(m_personalResultDuration);
        // Paused straight after starting, so the countdown covers only the idle time after the
        // medal, bonus, level and rank effects.
        m_timerSystem.PauseTimer();

        // 演出アニメーションの再生
        m_teamResultAnimator.SetTrigger("out");		// 退場演出
        m_personalResultAnimator.SetTrigger("in");	// 入場演出
        m_winLoseAnimator.SetTrigger("move");		// シーンまたぎなのでトリガー
      
        var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
        // The level and gauge are shown as they were before this play, since GainExperience has
        // not run yet.
        int beforeLevel = charaCustomize.GetLevel(m_characterID);
        float beforeExpRate = charaCustomize.GetExpProgress(m_characterID);
        m_personalExperienceGauge.value = beforeExpRate;
        m_levelLabel.text = beforeLevel.ReplaceToWideNumber();

        // 演出アニメーションの待機
        yield return new WaitUntil(() => { return m_personalResultAnimator.GetCurrentAnimatorStateInfo(0).IsName("result_personal_loop");});
        // A fixed 0.8 s pause after the panel reaches its loop, before the medals start.
        yield return new WaitForSeconds(0.8f);
        
        if (m_medalGetEffect)
        {
            // Each medal shown is added to the list view and raises the counter by its exp, up to
            // 999. For example, from 980 a 30-exp medal counts up to 999, and later medals leave
            // it there.
            Action<MedalDataParam> insertCallback = reward => {
                m_medalListView.Add(reward);
                if(m_experienceCounter){
                    int sumValue = m_experienceCounter.TargetValue + reward.exp;
                    
                    if(sumValue <= 999){
                        m_experienceCounter.Play(sumValue, 0.2f);
                    }else{
                        if(m_experienceCounter.TargetValue < 999){
                            m_experienceCounter.Play(999, 0.2f);
                        }
                    }
                }
            };
            // The callback is attached only for this Show call and removed right after it.
            m_medalGetEffect.OnShow += insertCallback;
            yield return StartCoroutine(m_medalGetEffect.Show(m_medalRewards));
            m_medalGetEffect.OnShow -= insertCallback;
            m_medalGetEffect.Close();
        }
        else
        {
            // Without the effect, all medals are placed at once and the counter is not raised.
            m_medalListView.Contents = m_medalRewards;
        }

        // ようちゃんボール獲得処理
        if (m_useYochanBall)
        {
            // The ×2 effect is optional; without it, the counter still climbs, with no banner or
            // sound.
            if (m_twiceBonusEffect)
            {
                m_twiceBonusEffect.SetTrigger("in");
                
                UJKAudio.PlaySfx("SFX_SYS_BONUS2");

                yield return new WaitUntil(() => { return m_twiceBonusEffect.GetCurrentAnimatorStateInfo(0).IsName("exp_twice_loop"); });
            }

            // ボーナス処理
            if (m_experienceCounter)
            {
                // Uses the ball bonus with a magnifier of 100, the value m_expBonusMag has when no
                // time bonus exists. The counter climbs to it over 0.8 s, and the gauge sound
                // stops 0.4 s after that.
                var bonusedScore = m_playReward.ApplyBonus(m_useYochanBall,
                                          100);
                var experienced = 0.8f;
                var duration = 0.4f;
                m_experienceCounter.Play(bonusedScore, experienced);
                var channel = UJKAudio.PlaySfx("SFX_SYS_GAUGE2");
                yield return new WaitForSeconds(experienced + duration);
                UJKAudio.Stop(channel, -1);
            }
        }

        // ボーナス処理
        if (m_enableExpBonus)
        {
            if (m_ExpBonusEffect)
            {
                m_ExpBonusEffect.SetTrigger("in");

                UJKAudio.PlaySfx("SFX_SYS_BONUS2");

                yield return new WaitUntil(() => { return m_ExpBonusEffect.GetCurrentAnimatorStateInfo(0).IsName("bonus_time_loop"); });
            }

            // ボーナス処理
            if (m_experienceCounter)
            {
                // Uses the real magnifier. When both bonuses apply, the counter climbs from the
                // ball-only figure to this full total.
                var bonusedScore = m_playReward.ApplyBonus(m_useYochanBall, m_expBonusMag);
                var duration = 0.8f;
                var interval = 0.4f;
                m_experienceCounter.Play(bonusedScore, duration);
                var channel = UJKAudio.PlaySfx("SFX_SYS_GAUGE2");
                yield return new WaitForSeconds(duration + interval);
                UJKAudio.Stop(channel, -1);
            }
        }
        
        // playerのメダルスクロール処理
        var medalScroll = StartCoroutine(MedalScrollCoroutine());

        // 経験値変換＋ゲージ演出
        yield return StartCoroutine(GainExpCoroutine());

        // マッチングランク変動演出
        yield return StartCoroutine(MatchingRankCoroutine());

        // Runs after the rank step, so it reads the rank and match exp that step left.
        CalcurateTALBETOR2023Score();

        // The personal screen's countdown starts only now.
        m_timerSystem.ResumeTimer();

        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", true);
        }
        
        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
        while (!m_timerSystem.IsFinish)
        {
            if (UJKIO.IsDecideTrigger() || m_nextTrigger.IsTriggerNext)
            {
                break;
            }
            yield return null;
        }
        
        // The scroll loop never ends by itself, so it is stopped here.
        if (medalScroll != null)
        {
            StopCoroutine(medalScroll);
        }

        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
        
        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", false);
        }
        
        // Paused again; no later step restarts the timer.
        m_timerSystem.PauseTimer();

        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
    }
    
    /// <summary>
    /// Adds stick and touch input to the medal list's scrollbar each frame, scaled by its size.
    /// With stick y of 1, a 0.016 s frame and a size of 0.25, the value rises by 0.016.
    /// </summary>
    public IEnumerator MedalScrollCoroutine()
    {
        while (true)
        {
            var scrollSpeed = UJKIO.GetVector2(Vector2InputType.R_STICK);
            m_medalListView.Scrollbar.value += (scrollSpeed.y * 4) * Time.deltaTime * m_medalListView.Scrollbar.size;

            var touchScroll = UJKIO.GetInt(IntInputType.TOUCH_SCROLL);
            // Touch scroll is applied per frame without deltaTime: a touch value of 10 with a size
            // of 0.25 adds 0.025.
            m_medalListView.Scrollbar.value += (touchScroll * 0.01f) * m_medalListView.Scrollbar.size;

            yield return null;
        }
    }

    /// <summary>
    /// Applies the experience to the character, grants level rewards and titles, animates the gauge
    /// through each level-up, and then shows a popup for each reward.
    /// </summary>
    public IEnumerator GainExpCoroutine()
    {
        var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
        // The voice type follows the role: IT uses CHOCO, and any other role uses CAKE.
        var charaType = m_lastMyTeamRole == Role.IT ? UJKAudio.CharaType.CHOCO : UJKAudio.CharaType.CAKE;
        var slot = UJKAudio.SLOT.SLOT1;

        // Same total as the preview from setup. GainExperience applies it to the character and
        // returns how many levels were gained.
        var bonusedScore = m_playReward.ApplyBonus(m_useYochanBall, m_expBonusMag);
        int beforeLevel = charaCustomize.GetLevel(m_characterID);                   // LevelUP前のレベルを取得
        float beforeExpRate = charaCustomize.GetExpProgress(m_characterID);         // LevelUP前の経験値のゲージ量を取得
        int levelUpCount = charaCustomize.GainExperience(m_characterID, bonusedScore);    // 獲得経験値を減算しLevelUPが行われたか調べる
        float afterExpRate = charaCustomize.GetExpProgress(m_characterID);          // LevelUP後の経験値のゲージ量を取得

        var masterDataManager = MasterDataManager.GetInstance();
        var levelRewards = new List<LevelBonusParam>();
        var acquiredLevelBonus = new HashSet<int>();
        // Each level reached below 25 adds a level-bonus point and is remembered for the gauge
        // effect; level 25 and above grants the master-data reward if one exists. Going from 23
        // with three level-ups reaches 24 (a point), then 25 and 26 (rewards).
        for (int i = 0; i < levelUpCount; i++)
        {
            var levelNumber = beforeLevel + 1 + i;
            // The reward is granted here, before the gauge animation; the popups below only show
            // it.
            if (levelNumber < 25)
            {
                charaCustomize.AddLevelBonus(m_characterID, 1);
                acquiredLevelBonus.Add(levelNumber);
            }
            else
            {
                // Levels with no LevelBonus entry for this character give nothing.
                var reward = masterDataManager.LevelBonus.Query(levelNumber, m_characterID);
                if (reward != null)
                {
                    XrpcDataManager.Instance.Add(reward.item, 1);
                    levelRewards.Add(reward);
                }
            }
        }
        
        // Titles earned by this result; a null list is treated as none.
        var titles = ShogoDataManager.Instance.UpdataAchieveShogoInResult() ?? new List<ShogoParam>();

        // リザルト直前のレベルと経験量の取得
        m_personalExperienceGauge.value = beforeExpRate;
        // Resets the display to the pre-play level, since the panel may have changed during the
        // bonus steps.
        m_levelLabel.text = beforeLevel.ReplaceToWideNumber();

        // ゲージSE　PlayしてIDの取得
        int gaugeSoundEffect = UJKAudio.PlaySfx("SFX_SYS_GAUGE1");

        // The gauge fills at one bar per second. With no level-up it stops at afterExpRate. Each
        // time it reaches 1, it plays the level-up effect, raises the shown level and restarts
        // from 0, unless the limit level has been reached; after the last level-up it fills to
        // afterExpRate and stops.
        while (true)
        {
            m_personalExperienceGauge.value += 1f * Time.deltaTime;

            if (levelUpCount == 0 && m_personalExperienceGauge.value >= afterExpRate)
            {
                m_personalExperienceGauge.value = afterExpRate;
                break;
            }

            if (m_personalExperienceGauge.value >= 1f)
            {
                // ゲージSE　ゲージ演出終了時にStop
                UJKAudio.Stop(gaugeSoundEffect, -1);

                // レベルアップ演出トリガー
                m_levelUpAnimator.SetTrigger("in");
                UJKAudio.PlayCharaVox(slot, m_characterID, charaType, "LEVELUP1");
                UJKAudio.PlaySfx("SFX_SYS_LEVELUP1");

                // LvUP報酬点灯のタイミング
                var lastLevelUpCount = beforeLevel + 1;
                // Lights the level-bonus effect when the level just reached granted a bonus point.
                if (acquiredLevelBonus.Contains(lastLevelUpCount) && m_levelBonusEffect)
                {
                    m_levelBonusEffect.SetBool("play", true);
                }

                // ゲージ演出中レベルを引き上げ
                beforeLevel++;
                levelUpCount--;

                // At the limit level the gauge stays full; on the next frame, with levelUpCount at
                // 0, the check above sets it to afterExpRate and leaves the loop.
                if (beforeLevel < SystemDataManager.Instance.GameConfigCharacter.limitLevel)
                {
                    m_personalExperienceGauge.value = 0f;
                }

                m_levelLabel.text = beforeLevel.ReplaceToWideNumber();
                yield return new WaitForSeconds(1.4f);

                // ゲージSE　ゲージ演出開始時にPlay
                gaugeSoundEffect = UJKAudio.PlaySfx("SFX_SYS_GAUGE1");
            }
            yield return null;
        }
        UJKAudio.Stop(gaugeSoundEffect, 0.05f);

        // Icons for the level reward items and the title plates load together, before any popup
        // opens.
        var mergeIconIds = levelRewards.Select(e => e.item) // レベルボーナスのアイテムID
            .Concat(titles.Select(e => BaseID.MakeIdentifier(ItemCategory.TITLE_PLATE, e.id))); // 称号のアイテムID

        yield return m_itemIconPool.Reload(mergeIconIds);
        // Each popup stays up to 5 s, ending early on the skip trigger or decide input, and the
        // next one opens only after the previous one has fully gone. Without a popup object, the
        // rewards are still granted but not shown.
        if (m_itemAcquisitionPopup)
        {
            foreach (var levelReward in levelRewards)
            {
                m_itemAcquisitionPopup.Rebuild(levelReward.item,1);
                m_itemAcquisitionPopup.Open();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsAppeared);
                yield return new WaitWithCondition(5.0f, () =>
                {
                    if (m_skipItemTrigger && m_skipItemTrigger.IsTriggered)
                    {
                        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                        return true;
                    }
                    return UJKIO.IsDecideTrigger();
                });
                m_itemAcquisitionPopup.Close();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsDisappeared);
            }

            foreach (var title in titles)
            {
                var titlePlateIdentifier = BaseID.MakeIdentifier(ItemCategory.TITLE_PLATE, title.id);
                m_itemAcquisitionPopup.Rebuild(titlePlateIdentifier,1);
                m_itemAcquisitionPopup.Open();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsAppeared);
                yield return new WaitWithCondition(5.0f, () =>
                {
                    if (m_skipItemTrigger && m_skipItemTrigger.IsTriggered)
                    {
                        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                        return true;
                    }
                    return UJKIO.IsDecideTrigger();
                });
                m_itemAcquisitionPopup.Close();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsDisappeared);
            }
        }
        // A fixed one-second pause before the rank step.
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// When the active TALBETOR event's KACID equals the stored id, writes that id, the matching
    /// rank, the match exp, the selected character and the current Unix time to TALBETORData.
    /// </summary>
    private void CalcurateTALBETOR2023Score()
    {
        // The TALBETOR score is recorded only for non-private card plays with matching rank enabled and
        // a matching event ID. It is read after the rank update has been applied.
        var privateMatchingMode = CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON;

        if (privateMatchingMode)
        {
            return;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            return;
        }

        var talbetorEvent = SystemDataManager.Instance.GetEventData<SystemEventDataTALBETOR>("TALBETOR");

        // This check repeats the private and card conditions, and also requires solo mode, a
        // league and the rank display setting.
        if (isMatchingRankChangeEnable())
        {
            if (talbetorEvent != null)
            {
                var talbetorData = XrpcDataManager.Instance.TALBETORData;
                if (talbetorEvent.KACID == talbetorData.TALBETORId)
                {
                    // マッチングランクやマッチングレートは、リザルト加算後のはず
                    var rank = XrpcDataManager.Instance.UserPlay.MatchingRank;
                    var exp = XrpcDataManager.Instance.UserPlay.MatchExp;
                    var selectCharacterID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
                    var timestamp = DateTimeUtil.GetDateTime().ToUnixTimeSeconds();
                    talbetorData.SetTALBETORData(talbetorEvent.KACID, rank, exp, selectCharacterID, timestamp);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the rank display is on in the config, the match is not private, the
    /// play uses a card, the mode is SOLO_MODE and a League is set; if any one fails, it returns
    /// false.
    /// </summary>
    private bool isMatchingRankChangeEnable()
    {
        var privateMatchingMode = CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON;

        bool isFreePlayMode = XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SOLO_MODE;
        var isLeagueInterval = SystemDataManager.Instance.League != null;
        if (!m_matchingRankChangeEnable || privateMatchingMode || !UJKPlaySession.Instance.isCardEntry || !isFreePlayMode || !isLeagueInterval)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when SystemDataManager has no League, and false when one is set.
    /// </summary>
    private bool isLeagueInterval()
    {
        var isLeagueInterval = SystemDataManager.Instance.League == null;
        if (!isLeagueInterval)
        {
            return false;
        }

        return true;
    }

    public IEnumerator MatchingRankCoroutine()
    {
        // enableMatchingRank is true when a League is set. With a league but rank change turned
        // off, nothing is shown; with no league, the current rank is shown unchanged.
        var enableMatchingRank = !isLeagueInterval();
        // マッチンング中はオープンされていないから戻る
        if (enableMatchingRank && !isMatchingRankChangeEnable()) 
        {
            yield break;
        }
        
        int playerRank, lastPlayerRank, playerExp;
        int lastPlayerExp = 0;
        
        if (enableMatchingRank)
        {
            // ResultScene呼び出し前にリザルトデータは整理されているものとする
            var resultInfo = (IResultInfo)userData.sceneArg;
            var battleSettlement = resultInfo.GetBattleSettlement(m_selfTeam);

            var playerResultInfo = resultInfo.ResultPlayerInfoList.ElementAtOrDefault(m_selfPlayerEntryNumber);
            
            // Counts computer-controlled players on each side, and notes whether any opposing
            // computer has IsBurst; these counts feed the rank update.
            int allyCount = 0;
            int opponentCount = 0;
            bool opponentExistsBurst = false;
            foreach (var item in resultInfo.ResultPlayerInfoList)
            {
                if (item.IsCom)
                {
                    if (item.Team == playerResultInfo.Team)
                    {
                        allyCount++;
                    }
                    else
                    {
                        opponentCount++;
                        if (item.IsBurst)
                        {
                            opponentExistsBurst = true;
                        }
                    }
                }
            }
            
            // Applies the rank update for this result and returns both the new and the previous
            // rank and exp.
            ResultUpdateRank.UpdateRank(
                m_personalRecords[m_selfPlayerEntryNumber].ContributePoint, out playerRank,
                out playerExp, out lastPlayerRank, out lastPlayerExp,
                battleSettlement, allyCount, opponentCount,
                playerResultInfo.IsBurst, opponentExistsBurst);
            
        }
        else
        {
            // With no league, the previous and new values are the same stored rank and exp.
            var rank = XrpcDataManager.Instance.UserPlay.MatchingRank;

            lastPlayerRank = playerRank = (int)rank;
            playerExp = lastPlayerExp = XrpcDataManager.Instance.UserPlay.MatchExp;
        }

        // Missions count when either the previous or the new rank is high enough, so dropping from
        // 4 to 3 still counts.
        if (4 <= playerRank ||
            4 <= lastPlayerRank)
        {
            XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.MATCHING_RANK, 1);
        }

        if (7 <= playerRank ||
            7 <= lastPlayerRank)
        {
            XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.MATCHING_RANK_A, 1);
        }
        
        // The last argument is true when there is no league.
        m_matchingRank.Open(playerRank, playerExp, lastPlayerRank, lastPlayerExp, m_characterID, 
            !enableMatchingRank);

        // Waits until the rank panel has closed itself.
        yield return new WaitWhile(() => m_matchingRank.IsOpen);
    }

    /// <summary>
    /// サカサマタワー結果演出
    /// </summary>
    private IEnumerator SakasamaResultCoroutine()
    {
        // The floor result is shown only for tower plays.
        if (XrpcDataManager.Instance.UserCustomize.SelectMode != GameConstants.Mode.SAKASAMA_TOWER)
        {
            yield break;
        }
        
        // Stops the team screen's timer, which can still be running if the player moved on early.
        m_timerSystem.PauseTimer();

        var resultInfo = (IResultInfo)userData.sceneArg;
        // The floor counts as won only for a non-draw result where this player's team is WinTeam.
        resultInfo.SakasamaResult.JudgeResult(resultInfo.IsDraw == false && resultInfo.WinTeam == m_selfTeam);
        yield return m_floorResult.StartFloorResult(resultInfo.SakasamaResult);
        
        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", true);
        }
        
        //次に進む
        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
        // Waits up to 3 s for the next trigger or decide input.
        yield return new WaitWithCondition(3.0f, () =>
        {
            if (m_nextTrigger && m_nextTrigger.IsTriggerNext)
            {
                UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                return true;
            }
            return UJKIO.IsDecideTrigger();
        });
        UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);

        //クリア結果であれば報酬を表示する
        if (resultInfo.SakasamaResult.Result == IResultSakasamaTower.RESULT.CLEAR)
        {
            SakasamaTowerParam param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(resultInfo.SakasamaResult.FloorID);
            // The reward popup appears only when the reward id is non-empty and not already owned.
            if (!XrpcDataManager.Instance.Check(param.rewardID)
                && !string.IsNullOrEmpty(param.rewardID))
            {
                var itemPool = m_itemIconPool;
                yield return itemPool.Reload(new List<string> { param.rewardID });
                
                //ポップアップ表示
                var itemId = param.rewardID;
                m_itemAcquisitionPopup.Rebuild(itemId,1);
                m_itemAcquisitionPopup.Open();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsAppeared);
                yield return new WaitWithCondition(5.0f, () =>
                {
                    if (m_skipItemTrigger && m_skipItemTrigger.IsTriggered)
                    {
                        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                        return true;
                    }
                    return UJKIO.IsDecideTrigger();
                });
                m_itemAcquisitionPopup.Close();
                yield return new WaitUntil(() => m_itemAcquisitionPopup.IsDisappeared);
            }
        }

        //リザルトデータを反映
        m_floorResult.ApplyResult(resultInfo.SakasamaResult);

        //次の階層を表示
        if (resultInfo.SakasamaResult.Result == IResultSakasamaTower.RESULT.CLEAR)
        {
            // After a clear, the next floor is shown and the screen waits up to 6 s for input.
            yield return m_floorResult.NextFloorResult(resultInfo.SakasamaResult);
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
            yield return new WaitWithCondition(6.0f, () =>
            {
                if (m_nextTrigger && m_nextTrigger.IsTriggerNext)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }
                return UJKIO.IsDecideTrigger();
            });
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
        }
        
        if (m_nextButtonAnimator)
        {
            m_nextButtonAnimator.SetBool("play", false);
        }
        
        //探検演出を終わらせる
        m_floorResult.OutFloorResult();
    }

    /// <summary>
    /// Shows mission-page reward effects; it is skipped when there is no mission page, for private
    /// matches, for plays without a card, and when no mission data is set.
    /// </summary>
    private IEnumerator MissionResult()
    {
        // 専用表示ページがない
        if (m_missionPage == null)
        {
            yield break;
        }
        
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }
        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }
        if (SystemDataManager.Instance.Mission == null)
        {
            yield break;
        }

        // Each page that is fully cleared, but for which GetAllCleared is still false, grants its
        // reward and plays its reward page.
        foreach (var missionPageID in SystemDataManager.Instance.Mission.missionPageList)
        {
            if (XrpcDataManager.Instance.MissionData.IsAllClear(missionPageID))
            {
                if(!XrpcDataManager.Instance.MissionData.GetAllCleared(missionPageID))
                {
                    var reward = MasterDataManager.GetInstance().MissionReward.GetMissionRewardParam(missionPageID);
                    XrpcDataManager.Instance.Add(reward.reward, reward.rewardCount);
                    
                    yield return m_missionPage.LoadRewardPage(missionPageID);
                    
                    // The window's own buttons and input are turned off while the reward page
                    // plays.
                    m_missionWindow.EnableMissionButton(false);
                    m_missionWindow.IsAbleToOutAreaButton(false);
                    m_missionWindow.EnableCloseButton(false);
                    m_missionWindow.EnableUJKInput(false);
                    m_missionWindow.EnableSetting = true;

                    if (m_missionWindow.IsClose())
                    {
                        m_missionWindow.OpenWindow();
                    }

                    // One frame is yielded before waiting on IsMoving, so the check runs after the
                    // open call has had a frame to take effect.
                    yield return null;
                    yield return new WaitWhile(m_missionWindow.IsMoving);
                    yield return m_missionPage.ShowRewardGet(missionPageID);
                }
            }
        }

        if (m_missionWindow.IsOpen())
        {
            m_missionWindow.CloseWindow();
            yield return null;
            yield return new WaitWhile(m_missionWindow.IsMoving);
        }
        // A fixed two-second pause ends this step, whether or not any reward was shown.
        yield return new WaitForSeconds(2.0f);
    }

    /// <summary>
    /// パインカード演出
    /// </summary>
    private IEnumerator PineStampCardCoroutine()
    {
        // Runs for card plays until the character with id 4 is unlocked; each such play adds one
        // fragment and one stamp.
        int pineCharaID = 4;
        if (!UJKPlaySession.Instance.isCardEntry || XrpcDataManager.Instance.CharaCustomize.GetUnlock(pineCharaID))
        {
            yield break;
        }
        // プレイ実行前のパインの情報を取得しておく
        int beforeStampCount = XrpcDataManager.Instance.CharaCustomize.GetCharaFragment(pineCharaID);

        // スタンプは出るが、状態変化は演出開始までわからない。
        XrpcDataManager.Instance.Add(BaseID.MakeIdentifier(ItemCategory.CHARA_SACELL, pineCharaID), 1);
        XrpcDataManager.Instance.CharaCustomize.GetCharaFragment(pineCharaID);
        bool getPine = XrpcDataManager.Instance.CharaCustomize.GetUnlock(pineCharaID);

        // Stamps earned before this play are set straight to their loop state; with 3 earlier
        // fragments, stamps 0 to 2 show as filled and stamp 3 animates in.
        foreach (var stampAnim in m_stampEffects.Take(beforeStampCount))
        {
            stampAnim.Play("stamp_loop");
        }
               
        m_stampCardArea.enabled = true;
        m_stampCardEffect.Play("card_in");

        yield return new WaitUntil(() => m_stampCardEffect.GetCurrentAnimatorStateInfo(0).IsName("card_loop"));

        // Null when the earlier count reaches the number of stamp animators; in that case no new
        // stamp animates.
        var stampView = m_stampEffects.ElementAtOrDefault(beforeStampCount);
        if (stampView)
        {
            stampView.Play("stamp_in");
            yield return null;
            // The sound plays once the stamp animation is three-quarters done; the frame yielded
            // just before lets the new state begin first.
            yield return new WaitUntil(() => stampView.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f);
            UJKAudio.PlaySfx("SFX_SYS_BONUS3");
            yield return new WaitUntil(() => stampView.GetCurrentAnimatorStateInfo(0).IsName("stamp_loop"));
        }

        if (getPine)
        {
            // カード演出を再生する
            if (m_getCharacterEffect)
            {
                if (m_nextButtonAnimator)
                {
                    m_nextButtonAnimator.SetBool("play", false);
                }
                
                m_getCharacterEffect.Open(pineCharaID);

                yield return new WaitWhile(() => m_getCharacterEffect.IsOpening);

                // If the card was skipped while opening, the hold wait is left out.
                if (!m_getCharacterEffect.IsSkipped)
                {
                    UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
                    yield return new WaitWithCondition(m_acquiredCharacterDuration, () =>
                    {
                        if (m_skipCharacterTrigger.IsTriggered)
                        {
                            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                            return true;
                        }
                        
                        if (m_getCharacterEffect.IsCloseTime)
                        {
                            return true;
                        }

                        return UJKIO.IsDecideTrigger();
                    });
                    UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
                }
                
                yield return null;
                // The card closes one frame after the wait ends, followed by a 1.5 s pause.
                m_getCharacterEffect.Close();
                yield return new WaitForSeconds(1.5f);
            }
        }
        else
        {
            // When the character is not unlocked yet, the card stays up until decide input, the
            // next trigger or the time limit.
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
            yield return new WaitWithCondition(m_acquiredCharacterDuration, () =>
            {
                if (UJKIO.IsDecideTrigger())
                {
                    return true;
                }
                
                if (m_nextTrigger && m_nextTrigger.IsTriggerNext)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }
                
                return false;
            });
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
        }
    }

    /// <summary>
    /// 1stAnniversaryイベント：キャラをガチャポイントで解放（コレクトシール獲得とは別）
    /// </summary>
    private IEnumerator UnlockCharacterCoroutine()
    {
        // 練習プレイかは外で判定
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            // This unlock runs only for card plays that are not private matches.
            yield break;
        }

        // カードエントリーは外で判定
        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        // The event data is read here; if it is null, the step ends at the first check below.
        var event1stAnniversary = SystemDataManager.Instance.GetEventData<SystemEventDataFirstAnniversary>("2312FirstAnniversary");

        // ローカルの解放数を取得
        var charaLocalData = XrpcDataManager.Instance.EventData.Event2312FirstAnniversary;
		var xrpcCharaCustomize = XrpcDataManager.Instance.CharaCustomize;
        int selectCharatcerId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

        // ガチャポイントで解放できるキャラの情報を取得
        var charaDataparam = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.charaID == selectCharatcerId);

        // 解放できるキャラクターを取得
        var getCharaList = SystemDataManager.Instance.EnableCharacter;

        // イベントが無効
        if (event1stAnniversary == null)
        {
            // The checks run in order, and any failure ends the step: the event is off, the unlock
            // cap is reached, there is no character data, the character is already unlocked, it is
            // NOEL, it is not in the enabled list, or its level is below the event's unlock level.
            yield break;
        }

        // 解放数が上限まで達した
        if (charaLocalData.getCharaCount >= event1stAnniversary.maxUnlockCharaRemaine)
        {
            yield break;
        }

        // キャラ情報が無い
        if (charaDataparam == null)
        {
            yield break;
        }

        // キャラ解放済み
        if (xrpcCharaCustomize.GetUnlock(selectCharatcerId))
        {
            yield break;
        }

        // ガチャキャラは解放できない
        if (selectCharatcerId == ChaseGame.GameConstants.GetCharacterID(GameConstants.Character.NOEL))
        {
            yield break;
        }

        // 解放可能キャラでは無い時
        if (getCharaList == null || !getCharaList.enable_chara_list.Contains(selectCharatcerId))
        {
            yield break;
        }

        // キャラが指定レベルに達していない
        if (xrpcCharaCustomize.GetLevel(selectCharatcerId) < event1stAnniversary.unlockCharaLevel)
        {
            yield break;
        }

        // キャラ欠片数を取得
        int selectCharaFragment = ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize.GetCharaFragment(selectCharatcerId);

        // キャラをガチャポイントで解放するための必要欠片を取得
        int needFragmentToUnlock = charaDataparam.needKakeraNum;

        // キャラ解放：差分の欠片を付与
        var add_item = BaseID.MakeIdentifier(ItemCategory.CHARA_SACELL, selectCharatcerId);
        // Grants exactly the missing fragments: needing 30 while holding 12 adds 18.
        int add_fragment = needFragmentToUnlock - selectCharaFragment;
        ChaseGame.UserData.XrpcDataManager.Instance.Add(add_item, add_fragment);

        // 解放判定
        bool getChara = XrpcDataManager.Instance.CharaCustomize.GetUnlock(selectCharatcerId);

        // 演出用のデータを更新
        charaLocalData.getCharaCount += 1;
        // The count rises by one whether or not the unlock took effect, and dirty marks the local
        // event data as changed.
        charaLocalData.getCharaId = selectCharatcerId;
        charaLocalData.dirty = true;

        // 解放できたキャラ
        if (getChara)
        {
            // カード演出を再生する
            if (m_getCharacterEffect)
            {
                // The card effect follows the same sequence as the stamp-card unlock.
                if (m_nextButtonAnimator)
                {
                    m_nextButtonAnimator.SetBool("play", false);
                }

                m_getCharacterEffect.Open(selectCharatcerId);

                yield return new WaitWhile(() => m_getCharacterEffect.IsOpening);

                if (!m_getCharacterEffect.IsSkipped)
                {
                    UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
                    yield return new WaitWithCondition(m_acquiredCharacterDuration, () =>
                    {
                        if (m_skipCharacterTrigger.IsTriggered)
                        {
                            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                            return true;
                        }

                        if (m_getCharacterEffect.IsCloseTime)
                        {
                            return true;
                        }

                        return UJKIO.IsDecideTrigger();
                    });
                    UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
                }

                yield return null;
                m_getCharacterEffect.Close();
                yield return new WaitForSeconds(1.5f);
            }
        }
        // まだ解放する前のキャラ
        else
        {
            // When the unlock did not take effect, the same input wait follows with no card.
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, true);
            yield return new WaitWithCondition(m_acquiredCharacterDuration, () =>
            {
                if (UJKIO.IsDecideTrigger())
                {
                    return true;
                }

                if (m_nextTrigger && m_nextTrigger.IsTriggerNext)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }

                return false;
            });
            UJKIO.SetBoolean(BooleanOutputType.ENABLE_DECIDE_INPUT, false);
        }

    }

    /// <summary>
    /// 1stAnniversaryイベント：バナー画像（spチャット）コメント入手獲得演出
    /// </summary>
    private IEnumerator FirstAnniversartGetSpChatCoroutine()
    {
        // 練習プレイかは要素側で判定しているが念のため同じ条件を付けておく
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        // カードエントリーは外で判定
        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        // Gives the selected character's sp chat banner once the character is unlocked and the
        // chat is not yet owned.
        UJKNET.UjkXrpcModuleTypes.SystemEventDataFirstAnniversary event1stAnniversary = SystemDataManager.Instance.GetEventData<SystemEventDataFirstAnniversary>("2312FirstAnniversary");

        // イベントが無効
        if (event1stAnniversary == null)
        {
            yield break;
        }

        // ローカルの解放数を取得
        ChaseGame.UserData.Event2312FirstAnniversaryData charaLocalData = XrpcDataManager.Instance.EventData.Event2312FirstAnniversary;
        var xrpcCharaCustomize = XrpcDataManager.Instance.CharaCustomize;
        var xrpcPossessionData = XrpcDataManager.Instance.PossessionData;
        int selectCharatcerId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

        // ガチャポイントで解放できるキャラの情報を取得
        var charaDataparam = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.charaID == selectCharatcerId);

        // 解放できるキャラクターを取得
        var getCharaList = SystemDataManager.Instance.EnableCharacter.enable_chara_list;

        // 対象のバナー画像ID配列
        var eventSpChatIdArray = event1stAnniversary.spChatList;
        // An empty string means no match; the loop keeps the first sp chat whose master chat row
        // belongs to the selected character.
        var targetSpChatId = "";
        var masterDataManager = MasterDataManager.GetInstance();

        // 解放できるキャラとそのSPチャットを探索
        foreach (var spChatId in eventSpChatIdArray)
        {
            // Only the numeric part of the id is used to find chatID in the master chat data.
            var spChatIdNo = BaseID.GetItemIdNo(spChatId);
            var chatDataparam = masterDataManager.ChatData.param.Find(_item => _item.chatID == spChatIdNo);

            if (chatDataparam.charaID == selectCharatcerId)
            {
                targetSpChatId = spChatId;
                break;
            }
        }

        // 対象のSPチャットが無い場合は処理を終了
        if (string.IsNullOrEmpty(targetSpChatId))
        {
            yield break;
        }

        // 対象キャラを取得していない
        if (!xrpcCharaCustomize.GetUnlock(selectCharatcerId))
        {
            // Without the unlock, the banner is not given this time.
            yield break;
        }
        // 対象SPチャットを所持している
        if (xrpcPossessionData.GetChatPossession(BaseID.GetItemIdNo(targetSpChatId)))
        {
            yield break;
        }

        // バナーを付与
        var resultAdd = ChaseGame.UserData.XrpcDataManager.Instance.Add(targetSpChatId, 1);

        // 付与に失敗
        if (!resultAdd)
        {
            // If Add reports failure, nothing is shown.
            yield break;
        }

        // 獲得バナーを取得
        if (m_itemAcquisitionPopup)
        {
            // The popup's icon pool is reloaded with just this item; the popup stays up to 5 s or
            // until decide input.
            yield return m_itemIconPool.Reload(new string[] { targetSpChatId });
            m_itemAcquisitionPopup.ItemIconPool = m_itemIconPool;
            m_itemAcquisitionPopup.Rebuild(targetSpChatId, 1, null, "１ｓｔ ＡＮＮＩＶＥＲＳＡＲＹ 選んで育ててゲットだヨ");
            m_itemAcquisitionPopup.Open();
            yield return new WaitUntil(() => m_itemAcquisitionPopup.IsAppeared);
            yield return new WaitWithCondition(5.0f, () => UJKIO.IsDecideTrigger());
            m_itemAcquisitionPopup.Close();
            yield return new WaitUntil(() => m_itemAcquisitionPopup.IsDisappeared);
        }
    }

    /// <summary>
    /// Runs only for card plays that are not private matches, and passes the event data together
    /// with the result to EventManager.
    /// </summary>
    private IEnumerator TsubakiEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        // The event data is passed on as is, including null, which the anniversary steps treat as
        // an inactive event.
        var eventData2304Tsubaki = SystemDataManager.Instance.GetEventData<SystemEventData2304Tsubaki>("2304Tsubaki");

        yield return m_EventManager.StartResultEvent(eventData2304Tsubaki, resultInfo);
    }


    /// <summary>
    /// Same guards and hand-off as the other event steps, using the 2305Treasure event data.
    /// </summary>
    private IEnumerator TreasureEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2305Treasure = SystemDataManager.Instance.GetEventData<SystemEventData2305Treasure>("2305Treasure");

        yield return m_EventManager.StartResultEvent(eventData2305Treasure, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2306Wedding event data.
    /// </summary>
    private IEnumerator WeddingEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2306Wedding = SystemDataManager.Instance.GetEventData<SystemEventData2306Wedding>("2306Wedding");

        yield return m_EventManager.StartResultEvent(eventData2306Wedding, resultInfo);
    }

    
    /// <summary>
    /// Same guards and hand-off, using the 2307Kakigori event data.
    /// </summary>
    private IEnumerator KakigoriEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2307Kakigori = SystemDataManager.Instance.GetEventData<SystemEventData2307Kakigori>("2307Kakigori");

        yield return m_EventManager.StartResultEvent(eventData2307Kakigori, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2308Matsuri event data.
    /// </summary>
    private IEnumerator MatsuriEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2308Matsuri = SystemDataManager.Instance.GetEventData<SystemEventData2308Matsuri>("2308Matsuri");

        yield return m_EventManager.StartResultEvent(eventData2308Matsuri, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2309Idol event data.
    /// </summary>
    private IEnumerator IdolEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2309Idol = SystemDataManager.Instance.GetEventData<SystemEventData2309Idol>("2309Idol");

        yield return m_EventManager.StartResultEvent(eventData2309Idol, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2310Halloween event data.
    /// </summary>
    private IEnumerator HalloweenEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }

        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2310Halloween = SystemDataManager.Instance.GetEventData<SystemEventData2310Halloween>("2310Halloween");

        yield return m_EventManager.StartResultEvent(eventData2310Halloween, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2311Yocchando event data.
    /// </summary>
    private IEnumerator YocchandoEventCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }
        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2311Yocchando = SystemDataManager.Instance.GetEventData<SystemEventData2311Yocchando>("2311Yocchando");

        yield return m_EventManager.StartResultEvent(eventData2311Yocchando, resultInfo);
    }

    /// <summary>
    /// Same guards and hand-off, using the 2312Christmas event data; this is the last event step
    /// before TermStepCoroutine.
    /// </summary>
    private IEnumerator ChristmasBingoCoroutine()
    {
        if (CabinetManager.Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.ON)
        {
            yield break;
        }

        if (!UJKPlaySession.Instance.isCardEntry)
        {
            yield break;
        }
        var resultInfo = (IResultInfo)userData.sceneArg;

        var eventData2312Christmas = SystemDataManager.Instance.GetEventData<SystemEventData2312Christmas>("2312Christmas");

        yield return m_EventManager.StartResultEvent(eventData2312Christmas, resultInfo);
    }

    /// <summary>
    /// 終了
    /// </summary>
    private IEnumerator TermStepCoroutine()
    {
		// リザルトデータの保存
        bool isLeague = XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.SOLO_MODE;
        // The ranking and history saves below all require a match that is not private.
        bool isNotPrivateMatch = CabinetManager.Game.unSaveData.PrivateMatch != CabinetDef.GameOptionsDef.PrivateMatch.ON;
        var rankingOpen = SystemDataManager.Instance.OpenRanking;
        var playData = XrpcDataManager.Instance.UserPlay;
        // Ranking points go only to solo-mode, non-private plays while a ranking is open. Mode 0
        // submits the contribution score; any other mode submits a league point computed from the
        // current rank and match exp.
        if (isLeague && rankingOpen != null && isNotPrivateMatch)
        {
            var personalData = m_personalRecords[m_selfPlayerEntryNumber];
            var characterId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
            
            if (rankingOpen.ranking_mode == 0)
            {
                XrpcDataManager.Instance.RankingData.AddRankingPoint(
                    rankingOpen.ranking_id,
                    characterId,
                    personalData.ContributePoint,
                    rankingOpen.ranking_mode);
            }
            else
            {
                var userLeague = UserLeagueData
                    .CalcLeaguePoint(playData.MatchingRank, playData.MatchExp);
                XrpcDataManager.Instance.RankingData.AddRankingPoint(
                    rankingOpen.ranking_id,
                    characterId,
                    userLeague,
                    rankingOpen.ranking_mode);
            }
        }

        // 貢献ポイント履歴の記録
        if (isNotPrivateMatch && UJKPlaySession.Instance.isCardEntry && isLeague)
        {
            // The contribution history is added only for card plays in solo mode.
            playData.AddContributePointHistory(m_personalRecords[m_selfPlayerEntryNumber].ContributePoint);
        }

        // The season rank is stored only when rank change applies and the season id is non-zero.
        if (isMatchingRankChangeEnable())
        {
            var myRank = XrpcDataManager.Instance.UserPlay.MatchingRank;
            var mexp = XrpcDataManager.Instance.UserPlay.MatchExp;

            var season = SystemDataManager.Instance.League;

            if (season != null)
            {
                if (season.season_id != 0)
                {
                    XrpcDataManager.Instance.LeagueData.SetSeasonRank(season.season_id, myRank, mexp);
                }
            }
        }

        // The floor result is finished in every mode, matching its setup.
        yield return m_floorResult.FinishFloorResult();
        
 		// サウンドの解放
        UJKAudio.StopAllVox(0.5f);

        // Both branches wipe the KEY and BODY_MSG regions; they differ only in the KEY wipe type,
        // which depends on whether the gacha scene comes next.
        var needSkip = UJKGameRoot.IsNeedGachaScene();
        if (needSkip)
        {
            // ガチャシーンへ進む場合のワイプ
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.NO8_GRAD_DOWN, WipeManager.ScreenFlag.KEY);
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.BLACK, WipeManager.ScreenFlag.BODY_MSG);
        }
        else
        {
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.NO8_GRAD_DOWN_ONLY_BODY, WipeManager.ScreenFlag.KEY);
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.BLACK, WipeManager.ScreenFlag.BODY_MSG);
        }
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);

        // The event manager, BGM, dataset, icon pool and models are released only after the
        // closing wipe has finished.
        m_EventManager.Dispose();

        UJKAudio.StopBgm("BGM_RESULT1");

        // 画像リソースの破棄
        if (m_charaDataAop != null)
        {
            m_charaDataAop.Release();
            m_charaDataAop = null;
        }
        m_iconPool.Dispose();
        m_characterModels?.Dispose();
        // Exit is called last, after every release.
        this.Exit();
    }
}
