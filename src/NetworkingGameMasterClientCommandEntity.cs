/*
 * Packs one client input frame into the first five bytes of a ClientUserCommandData buffer and
 * unpacks it again: the three mask bytes are copied unchanged, and each lever axis is stored as
 * one sign-magnitude byte.
 */
using UnityEngine;

public class NetworkingGameMasterClientCommandEntity
{
    public byte ButtonMask { get; set; }
    public byte PressButtonMask { get; set; }
    public byte ChatMask { get; set; }
    public float LeverH { get; set; }
    public float LeverV { get; set; }
    /// <summary>
    /// Bit 7 holds the sign and the magnitude is scaled to 0..127 and truncated, with magnitudes
    /// past 1 clamped to 127; for example, -0.5 gives 63 | 0x80 = 0xBF.
    /// </summary>
    byte leverToByte(float x)
    {
        bool sign = x < 0.0f;
        x *= sign ? -0x7f : 0x7f;
        if (0x7f < x) x = 0x7f;
        byte temp = (byte)x;
        if (sign) temp |= 0x80;
        return temp;
    }
    float byteToLever(byte x)
    {
        var sign = ((x & 0x80) != 0);
        x &= 0x7f;
        // Reverses the scaling: 0xBF gives 63/127, about -0.496 once the sign is applied, so a
        // round trip can lose up to 1/127.
        float temp = x / (float)0x7f;
        if (sign) temp = -temp;
        return temp;
    }

    public void ClientCommandBufferWrite(ClientUserCommandData ccData)
    {
        byte[] data = ccData.Bytes;
        data[0] = ButtonMask;
        data[1] = PressButtonMask;
        data[2] = ChatMask;
        data[3] = leverToByte(LeverH);
        data[4] = leverToByte(LeverV);
    }

    public void ClientCommandBufferRead(ClientUserCommandData ccData)
    {
        byte[] data = ccData.Bytes;
        ButtonMask = data[0];
        PressButtonMask = data[1];
        ChatMask = data[2];
        LeverH = byteToLever(data[3]);
        LeverV = byteToLever(data[4]);
    }
}
