/// <summary>
/// A single process-wide instance that holds an exclusion wait time for callers to set and read.
/// </summary>
public class AssetLoader
{
    public static AssetLoader Instance { get; } = new AssetLoader();

    public float ExclusionWaitTime { get; set; }
}
