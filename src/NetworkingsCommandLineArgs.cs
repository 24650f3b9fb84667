public static class NetworkingsCommandLineArgs
{
    public static bool IsHeadlessServer => CommandLineArgument.IsExists("-server", true) || CommandLineArgument.IsExists("-batchmode", true);
    private static bool? noSelectMatchMakeMode;
    public static bool IsNoSelectMatchMakeMode
    {
        get => noSelectMatchMakeMode ?? (CommandLineArgument.IsExists("-noselectmatchmake", true) || IsHeadlessServer);
        set => noSelectMatchMakeMode = value;
    }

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
