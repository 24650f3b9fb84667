/*
 * Minimap geometry (size and center) plus per-entry visibility and forced-visibility queries.
 */
using UnityEngine;

public interface IMinimapStore
{
    float Size { get; }
    Vector3 Center { get; }
    bool GetPlayerVisible(int entryNumber);
    bool GetForcePlayerVisible(int entryNumber);
}
