using System;

// Skill 006 is held while the special button stays down; it reads the unit's current input each time.
public class PlayerSkill006
{
    private readonly Func<IChaseBattleInput> input;
    private readonly IGameMainDataStores gameMainDataStores;

    public PlayerSkill006(Func<IChaseBattleInput> inputGetter, IGameMainDataStores iGMDS)
    {
        input = inputGetter;
        gameMainDataStores = iGMDS;
    }

    public bool IsHolding => input()?.IsSpecialButtonOn() ?? false;
}
