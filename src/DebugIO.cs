public static class DebugIO
{
    // Turbo skip passes the entry's payment step, so no start or setting turns it on.
    public static bool TurboSkip => false;
    public static bool LoadLocalCustomize => CommandLineArgument.IsExists("-local-customize", true);
}
