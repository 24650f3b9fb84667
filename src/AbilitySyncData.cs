/// <summary>
/// Holds one effective flag per ability set slot, sized by the snapshot's AbilitySetMax and all
/// false when created.
/// </summary>
public class AbilitySyncData
{
    public bool[] Effectives = new bool[NetworkingGameMasterWorldSnapshot.AbilitySetMax];
}
