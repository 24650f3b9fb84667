/// <summary>
/// A synced stage animator identified by a settable integer id.
/// </summary>
public interface ISyncStageObjectAnimator
{
    int Id { get; set; }
}
