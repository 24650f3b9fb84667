/// <summary>
/// Declares one string constant naming the horizontal right key axis.
/// </summary>
public static class KeyConfig
{
    public const string HorizontalRightKeyAxisName = "HorizontalRight";
}
