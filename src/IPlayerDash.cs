/// <summary>
/// Declares no members, so it serves only as a type for player dash.
/// </summary>
public interface IPlayerDash
{
}
