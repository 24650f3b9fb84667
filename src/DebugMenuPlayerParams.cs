/*
 * Debug readout of the local player's battle parameters. OnEnable caches the NetworkingEventHub
 * found in the scene and writes the skill and ability levels once. Update then rewrites speed
 * rates, gauge rates, key power, chain time, matching powers with CPU think levels and per-member
 * danger points every frame, as long as the data stores and a non-negative client entry number are
 * available. OnDisable drops the cached hub, which stops those refreshes. The last known run
 * distance is kept in a static field so it stays on screen, in orange, when the client unit cannot
 * be read; AddRunDistance100 edits that distance through reflection.
 */
using ChaseGame;
using TMPro;
using UnityEngine;

public class DebugMenuPlayerParams : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI SkillLvText;

    [SerializeField]
    private TextMeshProUGUI AbilityLvText;

    [SerializeField]
    private TextMeshProUGUI PlayerSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI DashSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI AbilitySpeedRateText;

    [SerializeField]
    private TextMeshProUGUI ItemSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI RoleSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI TeamSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI SkillSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI DashGaugeRecoverySpeedRateText;

    [SerializeField]
    private TextMeshProUGUI DashGaugeConsumeSpeedRateText;

    [SerializeField]
    private TextMeshProUGUI SkillGaugeRecoverySpeedRateText;

    [SerializeField]
    private TextMeshProUGUI KeyPowerText;

    [SerializeField]
    private TextMeshProUGUI ChainTimeText;

    [SerializeField]
    private TextMeshProUGUI ChargeTimeText;

    [SerializeField]
    private TextMeshProUGUI MatchingPowerText;

    [SerializeField]
    private TextMeshProUGUI RunDistanceText;

    [SerializeField]
    private TextMeshProUGUI DangerTimeCountText;

    private NetworkingEventHub eventHub;

    /// <summary>
    /// Static, so the last distance read survives disabling and is shared by every instance; Update
    /// shows it even on frames where no client unit is found.
    /// </summary>
    private static int runDistanceBk = 0;

    private void OnEnable()
    {
        // Searched again on every enable; if none exists, eventHub stays null and Update skips all
        // per-frame readouts except the run distance text.
        eventHub = Object.FindObjectOfType<NetworkingEventHub>();
        // Each link is checked because the panel can be opened before the battle stores exist or
        // before the client has an entry; in that case the level texts keep their previous contents.
        if (eventHub != null && eventHub.GameMasterDataAccessEventHub != null && eventHub.GameMasterDataAccessEventHub.GameMainDataStores != null && eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber >= 0)
        {
            IGameMainDataStores gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
            // The client's entry number is the key for every per-player lookup below.
            int playerCharaID = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
            ISkillDataStore skillDataStore = gameMainDataStores.SkillDataStore;
            IAbilityDataStore abilityDataStore = gameMainDataStores.AbilityDataStore;
            if (skillDataStore != null && abilityDataStore != null)
            {
                // Level texts are written only here, so they show the values from the moment the
                // panel was enabled.
                SkillLvText.text = $"固有:{skillDataStore.UniqueSkillLevel(playerCharaID)} 汎用:{skillDataStore.CommonSkillLevel(playerCharaID)}";
                AbilityLvText.text = $"固有:{abilityDataStore.GetAbilityLevel(playerCharaID, GameConstants.AbilitySetPosition.UniqueAbility)} " + $"汎用1:{abilityDataStore.GetAbilityLevel(playerCharaID, GameConstants.AbilitySetPosition.CommonAbility1)} " + $"汎用2:{abilityDataStore.GetAbilityLevel(playerCharaID, GameConstants.AbilitySetPosition.CommonAbility2)}";
            }
        }
    }

    private void OnDisable()
    {
        // Clearing the reference makes Update's check fail until the next OnEnable finds the hub
        // again.
        eventHub = null;
    }

    public void Update()
    {
        // Becomes true only when the client unit and its run distance are read this frame; it
        // picks the colour of the run distance text at the end.
        bool isClientPlayerSpawned = false;
        // Unity's bool conversion is false both for null and for a destroyed hub object.
        if ((bool)eventHub)
        {
            IGameMainDataStores gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
            // Everything below needs the rule judgements, the skill store and a client entry
            // number of 0 or more; until then, all texts except the run distance keep what the
            // last successful frame wrote.
            if (gameMainDataStores != null && gameMainDataStores.RuleJudgements != null && gameMainDataStores.SkillDataStore != null && gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber >= 0)
            {
                int playerCharaID = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
                ISpeedrateMultiplayUpJudgement speedrateMultiplayUpJudgement = gameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement;
                // One snapshot of the buff factors feeds both the breakdown texts and the
                // cross-check below.
                UnitSpeedBuffValues unitSpeedBuffValues = speedrateMultiplayUpJudgement.GetUnitSpeedBuffValues(playerCharaID);
                PlayerSpeedRateText.text = speedrateMultiplayUpJudgement.Value(playerCharaID).ToString();
                DashSpeedRateText.text = $"{unitSpeedBuffValues.DashValue} :　内アビ {unitSpeedBuffValues.AbilityAddDashSpeed}";
                AbilitySpeedRateText.text = unitSpeedBuffValues.AbilityBuffSpeedRate.ToString();
                ItemSpeedRateText.text = unitSpeedBuffValues.ItemBuffValue.ToString();
                RoleSpeedRateText.text = unitSpeedBuffValues.CharaModelValue.ToString();
                TeamSpeedRateText.text = unitSpeedBuffValues.NearBuffValue.ToString();
                SkillSpeedRateText.text = gameMainDataStores.RuleJudgements.SpeedrateNonMultiplayUpJudgement.Value(playerCharaID).ToString();
                SkillGaugeRecoverySpeedRateText.text = gameMainDataStores.SkillDataStore.GetRecoveryRate(playerCharaID).ToString();
                DashGaugeRecoverySpeedRateText.text = gameMainDataStores.RuleJudgements.DashGauge.GetRecoveryRate(playerCharaID).ToString();
                DashGaugeConsumeSpeedRateText.text = gameMainDataStores.RuleJudgements.DashGauge.GetConsumeRate(playerCharaID).ToString();
                KeyPowerText.text = gameMainDataStores.PlayerKeyPowerStore.ServerGetKeyPower(playerCharaID).ToString();
                ChargeTimeText.text = gameMainDataStores.PlayerKeyPowerStore.ServerGetChargeTimeRate(playerCharaID).ToString();
                float calclatedMethod1Value2 = speedrateMultiplayUpJudgement.Value(playerCharaID);
                // Rebuilds the speed from its parts: (dash + ability dash bonus) × item × near ×
                // chara model. With 1.0, 0.2, 1.1, 1.0 and 1.0 this gives 1.2 × 1.1 = 1.32.
                float calclatedMethod2Value = (unitSpeedBuffValues.DashValue + unitSpeedBuffValues.AbilityAddDashSpeed) * unitSpeedBuffValues.ItemBuffValue * unitSpeedBuffValues.NearBuffValue * unitSpeedBuffValues.CharaModelValue;
                // The total speed text stays black when the reported value matches the rebuilt
                // product within 0.001, and turns blue when they differ, for example 1.32 against
                // 1.40.
                PlayerSpeedRateText.color = Mathf.Abs(calclatedMethod1Value2 - calclatedMethod2Value) < 0.001f ? Color.black : Color.blue;
                // Chain time and run distance need both the unit root and the chain score store;
                // if either is missing, isClientPlayerSpawned stays false.
                if (gameMainDataStores.BattlePlayerUnitRoot != null && gameMainDataStores.ChainScoreStore != null)
                {
                    IBattlePlayerUnit battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
                    if (battlePlayerUnit != null && battlePlayerUnit.TeamMember != null)
                    {
                        // Time left for the client's team, to two decimals; for example, 3.456 is
                        // shown as 3.46.
                        ChainTimeText.text = gameMainDataStores.ChainScoreStore.GetTimeLeft(battlePlayerUnit.TeamMember.Team).ToString("F2");
                    }
                    if (battlePlayerUnit != null && battlePlayerUnit.RunDistance != null)
                    {
                        // Copied into the static backup so the value stays visible after the unit
                        // can no longer be read.
                        runDistanceBk = battlePlayerUnit.RunDistance.Distance;
                        isClientPlayerSpawned = true;
                    }
                }
                _ = gameMainDataStores.SyncStageObjects?.CpuManager;
                var stringBuilder = new System.Text.StringBuilder();
                // Each matching player that has data becomes one line of name, power and CPU think
                // level.
                foreach (IMatchingPlayerDataStore matchingPlayer in gameMainDataStores.MatchingStore.Players)
                {
                    if (matchingPlayer.PlayerData != null)
                    {
                        int comId = matchingPlayer.PlayerData.ComId;
                        // Looks up the master ComParameter row whose id equals the player's ComId;
                        // a ComId with no matching row shows cpuLv0.
                        int thinkLevel = System.Linq.Enumerable.FirstOrDefault(MasterDataManager.GetInstance().ComParameter.param, x => x.id == comId)?.thinkLevel ?? 0;
                        stringBuilder.AppendLine($"{matchingPlayer.PlayerData.Name}:{matchingPlayer.PlayerData.Power} / cpuLv{thinkLevel}");
                    }
                }
                MatchingPowerText.text = stringBuilder.ToString();
                // The builder is reused for the danger list, so it has to be emptied first.
                stringBuilder.Clear();
                // If ClientDanger is absent, the emptied builder leaves the danger text blank.
                if (gameMainDataStores.RuleJudgements != null && gameMainDataStores.RuleJudgements.ClientDanger != null)
                {
                    foreach (IBattleTeamMember member in gameMainDataStores.BattleTeamStore.Members)
                    {
                        if (member != null)
                        {
                            // One line per non-null member, with the danger point to one decimal;
                            // for example, 12.34 becomes 12.3.
                            stringBuilder.AppendLine($"PLAYER:{member.EntryNumber} : {gameMainDataStores.RuleJudgements.ClientDanger.GetDangerPoint(member.EntryNumber).ToString("F1")}");
                        }
                    }
                }
                DangerTimeCountText.text = stringBuilder.ToString();
            }
        }
        // Plain text means the distance was read this frame; the orange rich-text tag marks a
        // carried-over value, including the initial 0 before any read.
        if (isClientPlayerSpawned)
        {
            RunDistanceText.text = $"{runDistanceBk}";
        }
        else
        {
            RunDistanceText.text = $"<color=orange>{runDistanceBk}</color>";
        }
    }

    /// <summary>
    /// runDistanceを100m増らす
    /// </summary>
    public void AddRunDistance100()
    {
        // Works without the cached hub by searching the scene for the unit root; each missing step
        // returns without changing anything.
        BattlePlayerUnitRoot playerRoot = Object.FindObjectOfType<BattlePlayerUnitRoot>();
        if (playerRoot == null)
        {
            return;
        }
        IBattlePlayerUnit playerUnit = playerRoot.ClientBattlePlayerUnit();
        if (playerUnit == null)
        {
            return;
        }
        // The private field totalRunLength is looked up on the unit's runtime type with instance
        // and non-public flags, so it must be declared on that type.
        System.Reflection.FieldInfo fieldInfo = playerUnit.GetType().GetField("totalRunLength", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        if (fieldInfo == null)
        {
            return;
        }
        // The unboxing cast requires the field to hold a float.
        float value = (float)fieldInfo.GetValue(playerUnit);
        value += 100f;
        fieldInfo.SetValue(playerUnit, value);
        // The integer distance is floored separately: 250.7 plus 100 stores 350.7 in the field and
        // 350 as the distance.
        playerUnit.RunDistance.Distance = Mathf.FloorToInt(value);
    }
}
