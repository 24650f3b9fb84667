using System;

// IEEE 754 half precision, carried in a ushort.
public static class HalfUtil
{
    public static ushort SingleToUHalf(float value) => BitConverter.HalfToUInt16Bits((Half)value);
    public static float UHalfToSingle(ushort bits) => (float)BitConverter.UInt16BitsToHalf(bits);
}
