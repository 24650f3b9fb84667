namespace ChaseGame
{
    // How a title is earned: ComGetting titles name CPU players, PlayCount titles come with actionValue plays, Tutorial titles after a tutorial.
    public enum ShogoActionType
    {
        None,
        ComGetting,
        PlayCount,
        Tutorial,
    }
}
