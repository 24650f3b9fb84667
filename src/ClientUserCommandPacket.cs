/// <summary>
/// One command buffer with its sequence number, which starts at -1.
/// </summary>
public class ClientUserCommandPacket
{
    public int CommandSequenceNumber = -1;
    public ClientUserCommandData CommandData = new ClientUserCommandData();
}
