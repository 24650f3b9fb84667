/// <summary>
/// Fixed five-byte command buffer; CopyTo overwrites the target's bytes in place.
/// </summary>
public class ClientUserCommandData
{
    public const int Length = 5;
    public byte[] Bytes = new byte[Length];

    public void CopyTo(ClientUserCommandData dst) => Bytes.CopyTo(dst.Bytes, 0);
}
