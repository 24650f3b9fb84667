/// <summary>
/// Per-player kill and down counts only.
/// </summary>
public interface IResultPlayerNetInfo
{
    int KillGetterCount { get; }
    int DownCount { get; }
}
