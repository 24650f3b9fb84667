/*
 * Wires a debug menu's battle buttons to cheat actions while the panel is enabled, and unwires
 * them when it is disabled. Each handler either logs with Debug.Log and asks the
 * NetworkingGameMasterController from getController to act, or calls a store or judgement reached
 * through the event hub's GameMainDataStores. Three toggles keep their on/off state in fields here
 * and send the new state on every click; the friendly-fire toggle keeps its state in the skill
 * store itself. The event hub is looked up on enable and cleared on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;


/// <summary>
/// デバッグメニューのバトルに関連するものを扱う.
/// メニューパネルなどにアタッチされている.
/// </summary>
public class SubMenuBattle : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned buttons. Each one gets exactly one handler in OnEnable and is cleared in
    /// OnDisable, so a button added here needs a line in both.
    /// </summary>
    [SerializeField] Button FDownMeButton;
    [SerializeField] Button m_DownOhterButton;
    [SerializeField] Button FAllDownIgnoreMeButton;
    [SerializeField] Button FRoleChangeButton;
    [SerializeField] Button FInfinitTimeLeftButton;
    [SerializeField] Button FSkillGaugeSpeedUpButton;
    [SerializeField] Button SFScore0Vs100Button;
    [SerializeField] Button SFScore100Vs0Button;
    [SerializeField] Button SFScore99Vs99Button;
    [SerializeField] Button FCheckPointOneLeftButton;
    [SerializeField] Button FClearCheckPointButton;
    [SerializeField] Button FSadakoCurseMeButton;
    [SerializeField] Button AttackViewButton;
    [SerializeField] Button FriendPineBommbViewButton;
    [SerializeField] Button JiangshilizeViewButton;
    [SerializeField] Button FIncrementChargeRateButton;
    [SerializeField] Text FChargeRateText;
    [SerializeField] Button FDecrementChargeRateButton;
    [SerializeField] Button FTogetherButton;
    [SerializeField] Button FAllShutterCloseButton;
    [SerializeField] Button FEnemyWinButton;
    [SerializeField] Button FBattleIsOverButton;
    [SerializeField] Button FBattleTestPlay;
    [SerializeField] Button FNoDamage;
    [SerializeField] Button FSpeedUpMyself;
    [SerializeField] Button FStunMe;
    [SerializeField] Button FBigJump;

    /// <summary>
    /// Found in the scene on each enable and set to null on disable; getController relies on it
    /// being null outside that window.
    /// </summary>
    private NetworkingEventHub eventHub;
    /// <summary>
    /// These toggle states are held here rather than read back from the game. OnDisable does not
    /// reset them, so after a re-enable the next click flips from the last value this menu sent.
    /// </summary>
    private bool tglInfinitTimeLeft;
    private bool isNoDamageMode;
    private bool isSpeedUpMode;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        this.eventHub = FindObjectOfType<NetworkingEventHub>();

        FDownMeButton.onClick.AddListener(doDownMe);
        m_DownOhterButton.onClick.AddListener(doDownOther);
        FAllDownIgnoreMeButton.onClick.AddListener(doAllDownIgnoreMe);
        FRoleChangeButton.onClick.AddListener(doRoleChange);
        FInfinitTimeLeftButton.onClick.AddListener(doInfinitTimeLeft);
        FSkillGaugeSpeedUpButton.onClick.AddListener(doSkillGaugeSpeedUpButton);
        // The lambdas fix each button's score pair: this one sends 0 for the first side and 1000
        // for the second, and the next two send 1000 vs 0 and 999 vs 999.
        SFScore0Vs100Button.onClick.AddListener(() =>{ this.doScore(0, 1000); });
        SFScore100Vs0Button.onClick.AddListener(() => { this.doScore(1000, 0); }) ;
        SFScore99Vs99Button.onClick.AddListener(() => { this.doScore(999, 999); });
        FCheckPointOneLeftButton.onClick.AddListener(doCheckPointOneLeft);
        FClearCheckPointButton.onClick.AddListener(doClearCheckPoint);
        FSadakoCurseMeButton.onClick.AddListener(doSadakoCurseMe);
        AttackViewButton.onClick.AddListener(toggleAttackView);
        FriendPineBommbViewButton.onClick.AddListener(activeFriendPineBomb);
        JiangshilizeViewButton.onClick.AddListener(toggleChangeJianshilizeTeam);
        FIncrementChargeRateButton.onClick.AddListener(incrementChargeRate);
        FDecrementChargeRateButton.onClick.AddListener(decrementChargeRate);
        FTogetherButton.onClick.AddListener(everyoneGetTogether);
        FAllShutterCloseButton.onClick.AddListener(allShutterClose);
        FEnemyWinButton.onClick.AddListener(doEnemyWin);
        FBattleIsOverButton.onClick.AddListener(doGameIsOver);
        FBattleTestPlay.onClick.AddListener(doGameTestPlay);
        FNoDamage.onClick.AddListener(HitoNoDamage);
        FSpeedUpMyself.onClick.AddListener(SpeedUpMyself);
        FStunMe.onClick.AddListener(StunMe);
        FBigJump.onClick.AddListener(BigJump);
        
    }

    private void OnDisable()
    {
        this.eventHub = null;
        FDownMeButton.onClick.RemoveAllListeners();
        m_DownOhterButton.onClick.RemoveAllListeners();
        FAllDownIgnoreMeButton.onClick.RemoveAllListeners();
        FRoleChangeButton.onClick.RemoveAllListeners();
        FInfinitTimeLeftButton.onClick.RemoveAllListeners();
        FSkillGaugeSpeedUpButton.onClick.RemoveAllListeners();
        SFScore0Vs100Button.onClick.RemoveAllListeners();
        SFScore100Vs0Button.onClick.RemoveAllListeners();
        SFScore99Vs99Button.onClick.RemoveAllListeners();
        FCheckPointOneLeftButton.onClick.RemoveAllListeners();
        FClearCheckPointButton.onClick.RemoveAllListeners();
        FSadakoCurseMeButton.onClick.RemoveAllListeners();
        AttackViewButton.onClick.RemoveAllListeners();
        FriendPineBommbViewButton.onClick.RemoveAllListeners();
        JiangshilizeViewButton.onClick.RemoveAllListeners();
        FIncrementChargeRateButton.onClick.RemoveAllListeners();
        FDecrementChargeRateButton.onClick.RemoveAllListeners();
        FTogetherButton.onClick.RemoveAllListeners();
        FAllShutterCloseButton.onClick.RemoveAllListeners();
        FEnemyWinButton.onClick.RemoveAllListeners();
        FBattleIsOverButton.onClick.RemoveAllListeners();
        FBattleTestPlay.onClick.RemoveAllListeners();
        FNoDamage.onClick.RemoveAllListeners();
        FSpeedUpMyself.onClick.RemoveAllListeners();
        FStunMe.onClick.RemoveAllListeners();
        FBigJump.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Returns the event hub's controller, or null when no hub was found or the menu has been
    /// disabled. Callers use ?. so a click then only logs.
    /// </summary>
    NetworkingGameMasterController getController()
    {
        if (this.eventHub != null && this.eventHub != null)
        {
            return this.eventHub.GameMasterController;
        }
        return null;
    }

    void doDownMe()
    {
        Debug.Log(string.Format("{0} Down Me", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugDownMe();
    }

    void doDownOther()
    {
        Debug.Log(string.Format("{0} Down Other", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugDownOther();
    }

    void doAllDownIgnoreMe()
    {
        Debug.Log(string.Format("{0} All Down ignore Me", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugAllDownIgnoreMe();
    }

    void doRoleChange()
    {
        Debug.Log(string.Format("{0} Role Change", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugRoleChange();
    }

    void doInfinitTimeLeft()
    {
        // The flag is flipped before logging and sending, so the first click on a fresh component
        // sends true.
        this.tglInfinitTimeLeft = !this.tglInfinitTimeLeft;
        Debug.Log(string.Format("{0} Infinit TimeLeft to {1}", this.GetType(), this.tglInfinitTimeLeft));
        NetworkingGameMasterController controller = getController();
        controller?.DebugInfinitTimeLeft(this.tglInfinitTimeLeft);
    }

    void doSkillGaugeSpeedUpButton()
    {
        Debug.Log(string.Format("{0} SkillGaugeSpeedUp", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugSkillGaugeSpeedUpButton();
    }

    /// <summary>
    /// Shared by the three score buttons and by doGameTestPlay; it logs the pair before forwarding
    /// it.
    /// </summary>
    void doScore(int scoreA, int scoreB)
    {
        Debug.Log(string.Format("{0} Score {1} vs {2}", this.GetType(), scoreA, scoreB));
        NetworkingGameMasterController controller = getController();
        controller?.DebugScore(scoreA, scoreB);
    }

    void doCheckPointOneLeft()
    {
        Debug.Log(string.Format("{0} CheckPOint OneLeft", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugCheckPointOneLeft();
    }

    void doClearCheckPoint()
    {
        Debug.Log(string.Format("{0} All CheckPoint Clear", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugClearCheckPoint();
    }

    void doSadakoCurseMe()
    {
        Debug.Log(string.Format("{0} Sadako Curse Me", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugSadakoCurseMe();
    }

    /// <summary>
    /// Unlike the controller-based handlers, this calls the escape judgement's DebugEnter directly
    /// through the event hub.
    /// </summary>
    void doEnemyWin()
    {
        Debug.Log(string.Format("{0} Enemy Win", this.GetType()));
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.RuleJudgements.EscapeJudgement.DebugEnter();
    }

    void doGameIsOver()
    {
        Debug.Log(string.Format("{0} Battle is over.", this.GetType()));
        NetworkingGameMasterController controller = getController();
        controller?.DebugBattleIsOver();
    }

    void doGameTestPlay()
    {
        Debug.Log(string.Format("{0} Battle Test Play", this.GetType()));
        // Scores are set to 1000 each first, through doScore so it also logs. Only then is the
        // escape-to-role-change request sent to the controller.
        this.doScore(1000, 1000);
        NetworkingGameMasterController controller = getController();
        controller?.DebugEscapeToRoleChange();
    }

    void toggleAttackView()
    {
        ChaseGame.PlayerCharaWeapon.ToggleAttackView();
    }

    /// <summary>
    /// The friendly-fire flag is read from and written back to the pine bomb store, so this toggle
    /// follows the store's current value instead of a local field.
    /// </summary>
    void activeFriendPineBomb()
    {
        SkillDataStorePineBomb store;
        store = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SkillDataStore.SkillPineBomb;
        store.IsFriendlyFireMode = !store.IsFriendlyFireMode;
    }

    void toggleChangeJianshilizeTeam()
    {
        // Calls the SkillMiyomiChokurei store's toggle, so the on/off state lives in that store
        // and is not tracked here.
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SkillDataStore.SkillMiyomiChokurei.DebugToggleTargetteam();
    }

    /// <summary>
    /// ServerDebugChargeConvertRate is given a +0.1 step and returns the rate it then holds;
    /// decrementChargeRate does the same with -0.1. The custom format "#.#" keeps at most one
    /// decimal and drops a leading zero, so a rate of 0.5 shows as ".5".
    /// </summary>
    void incrementChargeRate()
    {
        float value = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.MasterKeyStore.ServerDebugChargeConvertRate(0.1f);
        FChargeRateText.text = string.Format("{0:#.#}", value);
    }

    void decrementChargeRate()
    {
        float value = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.MasterKeyStore.ServerDebugChargeConvertRate(-0.1f);
        FChargeRateText.text = string.Format("{0:#.#}", value);
    }

    void everyoneGetTogether()
    {
        Debug.Log(string.Format("{0} everyoneGetTogether", this.GetType()));
        // Goes through the hub's player-character data access, not through the controller or the
        // data stores.
        this.eventHub.NetworkingSyncPlayerCharacterDataAccess.DebugEveryoneGetTogether();
    }

    void allShutterClose()
    {
        Debug.Log(string.Format("{0} allShutterClose", this.GetType()));
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.ShutterStore.DebugAllShutterClose();
    }

    /// <summary>
    /// Flips the local no-damage flag and passes the new value to the attack judgement's
    /// ChangeNoDamageMode.
    /// </summary>
    void HitoNoDamage()
    {
        this.isNoDamageMode = !this.isNoDamageMode;
        Debug.Log(string.Format("{0} No Damage Mode : {1}", this.GetType(), this.isNoDamageMode));
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.RuleJudgements.Attack.ChangeNoDamageMode(this.isNoDamageMode);
    }

    /// <summary>
    /// Follows the same pattern as HitoNoDamage, with its own flag sent to the speed-rate
    /// judgement.
    /// </summary>
    void SpeedUpMyself()
    {
        this.isSpeedUpMode = !this.isSpeedUpMode;
        Debug.Log(string.Format("{0} speed up myself : {1}", this.GetType(), this.isSpeedUpMode));
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement.ChangeDebugSpeedUpMyself(this.isSpeedUpMode);
    }

    /// <summary>
    /// The client player's entry number is used for both arguments of Stun, so the local player
    /// fills both entry slots, together with the 2.0f value.
    /// </summary>
    void StunMe()
    {
        int entryNumber = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.RuleJudgements.Stun.Stun(entryNumber, entryNumber, 2.0f);
    }

    /// <summary>
    /// Finds the local client's battle unit and asks its player for a big jump; nothing is logged
    /// here.
    /// </summary>
    void BigJump()
    {
        this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit().Player.RequestBigJump();
    }
}
