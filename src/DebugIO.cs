using System.Collections.Generic;

public static class DebugIO
{
    // Turbo skip passes the entry's payment step, so no start or setting turns it on.
    public static bool TurboSkip => false;
    // Items the debug gacha menu sets, by the position of the draw they replace.
    public static readonly Dictionary<int, string> GachaItems = new Dictionary<int, string>();
    public static bool LoadLocalCustomize => CommandLineArgument.IsExists("-local-customize", true);
}
