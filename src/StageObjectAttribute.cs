using UnityEngine;

// Marks a stage object with what it is (road, building...), so skills can tell ground from walls.
public class StageObjectAttribute : MonoBehaviour
{
    public StageObjectType type;

    // The attribute may sit on the hit object or on one of its parents.
    public static StageObjectAttribute FindStageObjectAttribute(GameObject go)
    {
        return go == null ? null : go.GetComponentInParent<StageObjectAttribute>();
    }
}
