/// <summary>
/// A single read-only speed rate value.
/// </summary>
public interface IPlayerSpeedRate
{
    float Value { get; }
}
