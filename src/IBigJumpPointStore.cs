/// <summary>
/// Holds the jump points, with a server tick and a per-index client apply of their usable flag.
/// </summary>
public interface IBigJumpPointStore
{
    IBigJumpPoint[] BigJumpPoints { get; }
    void OnServerFixedUpdate();
    void ClientApply(int index, bool canUse);
}
