// A unit's items on the server, through the battle's item judgement: touching a closed box with its hands free takes the
// box's item, and the action button uses the item it holds.
public class PlayerItemUseCase : IPlayerItemUseCase
{
    public int EntryNumber { get; }
    public IGameMainDataStores GameMainDataStores { get; }

    public PlayerItemUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        GameMainDataStores = iGMDS;
    }

    private IItemJudgement judgement => GameMainDataStores.IsServer ? GameMainDataStores.RuleJudgements.ItemJudgement : null;

    public void ServerEnterItemBox(IItemBox box) => judgement?.OpenBox(EntryNumber, box);

    public void ServerInputUpdate(IChaseBattleInput input)
    {
        if (input != null && input.IsActionButtonPress()) judgement?.UseItem(EntryNumber);
    }
}
