/// <summary>
/// Per-entry invincibility: a server fixed-step tick, a server query by entry number, and a client
/// setter for a boolean flag.
/// </summary>
public interface IInvincibleTimeStore
{
    void OnServerFixedUpdate();
    bool ServerGetEnabled(int entryNumber);
    void ClientApply(int entryNumber, bool enabled);
}
