/// <summary>
/// Every member here is a compile-time constant, and none of them hold state.
/// </summary>
public static class SystemDefine
{
    // キャラクターマスタに無いキャラID(未選択・ダミー扱い)
    public const int USER_CHARACTER = 0;
}
