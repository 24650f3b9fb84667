/// <summary>
/// Reports per entry a player sight state of None, Found or Lost.
/// </summary>
public interface ICpuSituationData
{
    enum PlayerSightState
    {
        None,
        Found,
        Lost,
    }

    PlayerSightState GetSightState(int entryNumber);
}
