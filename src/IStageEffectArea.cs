/// <summary>
/// Stage effect area with a settable integer id.
/// </summary>
public interface IStageEffectArea
{
    int Id { get; set; }
}
