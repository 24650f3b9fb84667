public static class DebugIO
{
    public static bool TurboSkip => CommandLineArgument.IsExists("-turbo-skip", true);
    public static bool LoadLocalCustomize => CommandLineArgument.IsExists("-local-customize", true);
}
