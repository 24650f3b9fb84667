/// <summary>
/// Declares no members; it only fills the shutter slot in IRuleJudgements.
/// </summary>
public interface IShutterJudgement
{
}
