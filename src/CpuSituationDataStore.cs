/// <summary>
/// Per-entry sight state table; unset entries hold the enum's default, and an entry number outside
/// the array throws.
/// </summary>
public class CpuSituationDataStore : ICpuSituationData
{
    private readonly ICpuSituationData.PlayerSightState[] sightStates = new ICpuSituationData.PlayerSightState[NetworkingModulesDataAccess.MaxEntry];

    public ICpuSituationData.PlayerSightState GetSightState(int entryNumber) => sightStates[entryNumber];
    public void SetSightState(int entryNumber, ICpuSituationData.PlayerSightState state) => sightStates[entryNumber] = state;
}
