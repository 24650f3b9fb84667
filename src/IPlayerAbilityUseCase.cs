/// <summary>
/// Declares no members, so it serves only as a type for player ability use.
/// </summary>
public interface IPlayerAbilityUseCase
{
}
