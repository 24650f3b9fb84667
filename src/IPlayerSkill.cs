/// <summary>
/// Declares no members; it is the type handed to skill activation in the throw sakura mochi and
/// Tsubaki invide stores.
/// </summary>
public interface IPlayerSkill
{
}
