public static class NetworkingsCommandLineArgs
{
    public static bool IsHeadlessServer => CommandLineArgument.IsExists("-server", true) || CommandLineArgument.IsExists("-batchmode", true);
    public static bool IsNoSelectMatchMakeMode { get; set; } = CommandLineArgument.IsExists("-noselectmatchmake", true);
}
