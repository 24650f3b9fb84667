using System;

// Skill 006 is held while the special button stays down; it reads the unit's current input each time.
// Started by Kureha's skill, the unit aims (UniqueSkill006Start) until the button is let go, then fires the slash.
public class PlayerSkill006
{
    private readonly Func<IChaseBattleInput> input;
    private readonly IGameMainDataStores gameMainDataStores;
    private int entryNumber = -1, level;

    public PlayerSkill006(Func<IChaseBattleInput> inputGetter, IGameMainDataStores iGMDS)
    {
        input = inputGetter;
        gameMainDataStores = iGMDS;
    }

    public bool IsHolding => input()?.IsSpecialButtonOn() ?? false;

    private PlayerStateBehaviour state => gameMainDataStores.BattlePlayerUnitRoot?.BattlePlayerUnit(entryNumber)?.Player?.StateBehaviour;

    public void Start(int actEntryNumber, int skillLevel)
    {
        entryNumber = actEntryNumber;
        level = skillLevel;
        state?.ChangeState(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START);
    }

    // On the server, each fixed step: a release while aiming fires the slash from the unit's body.
    public void OnServerFixedUpdate()
    {
        if (entryNumber < 0 || state?.CurrentHash != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START || IsHolding) return;
        state.ChangeState(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE);
        var body = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).Rigidbody;
        gameMainDataStores.SyncStageObjects?.KurehaIssenDataStore?.Activate(level, entryNumber, body);
    }
}
