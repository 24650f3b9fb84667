/// <summary>
/// Rents assets of type T by key; the single-parameter form fixes the key type to string.
/// </summary>
public interface IAssetPool<T, TKey>
{
    T Rent(TKey identifier);
}

public interface IAssetPool<T> : IAssetPool<T, string>
{
}
