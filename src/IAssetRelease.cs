/// <summary>
/// Exposes one argument-less Release call.
/// </summary>
public interface IAssetRelease
{
    void Release();
}
