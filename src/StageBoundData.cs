using UnityEngine;

// The stage's playable half extents on the ground plane.
public class StageBoundData : MonoBehaviour, IStageBoundData
{
    [SerializeField] private float x = 50f;
    [SerializeField] private float z = 50f;

    public float X => x;
    public float Z => z;
}
