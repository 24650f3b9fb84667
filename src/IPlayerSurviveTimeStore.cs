/// <summary>
/// Survive-time store, advanced by one server fixed-update call.
/// </summary>
public interface IPlayerSurviveTimeStore
{
    void OnServerFixedUpdate();
}
