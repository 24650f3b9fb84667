/*
 * Init fills in any missing body, character, effect, item and collider parts, so a bare game
 * object can serve as a unit. After that the unit carries the references and use cases that other
 * battle code assigns to it. ChangeModelType decides which collider counts as current and switches
 * the character's runner or chaser renderers. AddRunLength accumulates movement through the
 * RunDistance helper.
 */
using UnityEngine;
using ChaseGame;

// One of the six player slots in the battle scene: the body, the character and the use cases the battle gives it.
public class BattlePlayerUnit : MonoBehaviour, IBattlePlayerUnit
{
    [SerializeField] private Rigidbody rigidbodyBody;
    [SerializeField] private Collider hitoCollider;
    [SerializeField] private Collider oniCollider;
    [SerializeField] private ChaseCharacterBody chaseCharaBody;
    [SerializeField] private BattlePlayerUnitEffects effect;
    [SerializeField] private Transform item;

    public int EntryNumber { get; private set; }
    public bool IsCpu { get; set; }
    public bool IsOutSide { get; set; }
    public int CharaId { get; set; }
    public GameObject GameObject => gameObject;
    public Rigidbody Rigidbody => rigidbodyBody;
    /// <summary>
    /// Oni uses the chaser collider. Hito and None both fall back to the runner collider.
    /// </summary>
    public Collider CurrentCollider => ModelType == BattlePlayerUnitDefines.ModelType.Oni ? oniCollider : hitoCollider;
    public ChasePlayer Player { get; set; }
    public Transform Item => item;
    public ChaseCharacterBody ChaseCharaBody => chaseCharaBody;
    public BattlePlayerUnitEffects Effect => effect;
    /// <summary>
    /// Null until GameMainDataStores and its team store are set.
    /// </summary>
    public IBattleTeamMember TeamMember => GameMainDataStores?.BattleTeamStore?.Member(EntryNumber);
    public IBattlePlayerUnitUseCase SyncUseCase { get; set; }
    public IGameMainDataStores GameMainDataStores { get; set; }
    public BattlePlayerUnitResult Result { get; set; }
    public BattlePlayerUnitResult ResultApply { get; set; }
    public BattlePlayerUnitNamePlate NamePlate { get; set; }
    public BattlePlayerUnitRunDistance RunDistance { get; set; }
    public IPlayerDash Dash { get; set; }
    public IPlayerSpeedRate SpeedRate { get; set; }
    public IPlayerSkillUseCase PlayerSkill { get; set; }
    public PlayerSkill006 PlayerSkill006 { get; set; }
    public IPlayerAbilityUseCase PlayerAbility { get; set; }
    public IPlayerItemUseCase PlayerItem { get; set; }
    public IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
    /// <summary>
    /// Starts at None, so the first ChangeModelType to Hito or Oni always applies.
    /// </summary>
    public BattlePlayerUnitDefines.ModelType ModelType { get; private set; } = BattlePlayerUnitDefines.ModelType.None;

    // The way run in total; RunDistance shows it in whole units.
    private float totalRunLength;

    public void AddRunLength(Vector3 position, bool warped)
    {
        if (RunDistance == null) return;
        // RunDistance.Add returns the ground distance since its last position, or zero across a
        // warp. The float sum keeps fractions: sixty steps of 0.1 give a Distance of 6, where
        // flooring each step would give 0.
        totalRunLength += RunDistance.Add(position, warped);
        RunDistance.Distance = Mathf.FloorToInt(totalRunLength);
    }

    public void Init(int entryNumber)
    {
        EntryNumber = entryNumber;
        // Each missing serialized part is created on this object, so Init has to run before other
        // code reads these parts.
        if (rigidbodyBody == null) rigidbodyBody = gameObject.AddComponent<Rigidbody>();
        if (chaseCharaBody == null) chaseCharaBody = gameObject.AddComponent<ChaseCharacterBody>();
        if (effect == null) effect = gameObject.AddComponent<BattlePlayerUnitEffects>();
        if (item == null) item = transform;
        // A body made without its prefab gets one collider, tagged as a player, for both roles.
        if (hitoCollider == null && oniCollider == null)
        {
            // Both fields point at the same BoxCollider, so CurrentCollider is the same whatever
            // the model type.
            hitoCollider = oniCollider = gameObject.AddComponent<BoxCollider>();
            gameObject.tag = "Player";
        }
    }

    // Shows the model for the role; unchanged types are skipped unless forced.
    public void ChangeModelType(BattlePlayerUnitDefines.ModelType type, bool force = false, bool immediate = false)
    {
        if (ModelType == type && !force) return;
        // The type is stored before the models check, so CurrentCollider switches even while no
        // character is attached.
        ModelType = type;
        var models = Player?.CharacterModels;
        if (models == null) return;
        models.SetHitoRendererEnabled(type == BattlePlayerUnitDefines.ModelType.Hito);
        models.SetOniRendererEnabled(type == BattlePlayerUnitDefines.ModelType.Oni);
    }
}
