/// <summary>
/// Horizontal and vertical camera axis values as floats.
/// </summary>
public interface IChaseBattleCameraInput
{
    float GetHorizontal();
    float GetVertical();
}
