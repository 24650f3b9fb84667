/// <summary>
/// Stage extent along the X and Z axes.
/// </summary>
public interface IStageBoundData
{
    float X { get; }
    float Z { get; }
}
