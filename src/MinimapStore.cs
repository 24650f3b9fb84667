using UnityEngine;

// The minimap covers the stage bounds; players can be hidden (stealth) or forced visible (marked) on it.
public class MinimapStore : IMinimapStore
{
    private readonly bool[] hidden = new bool[NetworkingModulesDataAccess.MaxEntry];
    private readonly bool[] forced = new bool[NetworkingModulesDataAccess.MaxEntry];

    public float Size { get; }
    public Vector3 Center { get; }

    public MinimapStore(IStageBoundData bound)
    {
        Size = bound == null ? 100f : Mathf.Max(bound.X, bound.Z) * 2f;
        Center = Vector3.zero;
    }

    public void SetHidden(int entryNumber, bool value) => hidden[entryNumber] = value;
    public void SetForceVisible(int entryNumber, bool value) => forced[entryNumber] = value;
    public bool GetPlayerVisible(int entryNumber) => !hidden[entryNumber];
    public bool GetForcePlayerVisible(int entryNumber) => forced[entryNumber];
}
