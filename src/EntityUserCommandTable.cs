/// <summary>
/// Holds a single command packet, created along with the table.
/// </summary>
public class EntityUserCommandTable
{
    public ClientUserCommandPacket CommandPacket = new ClientUserCommandPacket();
}
