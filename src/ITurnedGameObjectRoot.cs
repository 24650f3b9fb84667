/// <summary>
/// Root of turned objects, switched by an integer turn.
/// </summary>
public interface ITurnedGameObjectRoot
{
    void ChangeTurn(int turn);
}
