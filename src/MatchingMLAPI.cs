// Lobby settings chosen on the operator menu for local matches.
public static class MatchingMLAPI
{
    public static bool MenuIsHost;
    public static bool menuMapRandom = true;
    public static string mapidstring = "Shibuya01";
    public static string[] MapNamesSafe = { "Shibuya01" };
    public static int menuBotLevel = 1;
}
