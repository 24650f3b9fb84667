/// <summary>
/// Three unsigned 64-bit storage figures, total, free and user_free, with no behavior.
/// </summary>
public struct StrageInfo
{
    public ulong total;
    public ulong free;
    public ulong user_free;
}
