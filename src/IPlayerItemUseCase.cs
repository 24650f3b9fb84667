/// <summary>
/// Player item use on the server: reacting to entering an item box and to each input update.
/// </summary>
public interface IPlayerItemUseCase
{
    void ServerEnterItemBox(IItemBox box);
    void ServerInputUpdate(IChaseBattleInput input);
}
