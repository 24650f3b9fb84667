/*
 * Tells whether any argument equals the name exactly, compared ordinally and case-sensitively
 * unless ignoreCase is set; Args can be replaced.
 */
using System;
using System.Linq;

public static class CommandLineArgument
{
    public static string[] Args { get; set; } = Environment.GetCommandLineArgs();

    public static bool IsExists(string name, bool ignoreCase = false)
    {
        var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        return Args.Any(a => string.Equals(a, name, comparison));
    }
}
