public static class NetworkingsCommandLineArgs
{
    public static bool IsHeadlessServer => CommandLineArgument.IsExists("-server", true) || CommandLineArgument.IsExists("-batchmode", true);
    public static bool IsNoSelectMatchMakeMode { get; set; } = CommandLineArgument.IsExists("-noselectmatchmake", true) || IsHeadlessServer;

    /// <summary>The address a local match is hosted at or joined on ("-address name"); this machine unless set.</summary>
    public static string ServerAddress
    {
        get
        {
            int i = System.Array.IndexOf(CommandLineArgument.Args, "-address");
            return 0 <= i && i + 1 < CommandLineArgument.Args.Length ? CommandLineArgument.Args[i + 1] : "localhost";
        }
    }
}
