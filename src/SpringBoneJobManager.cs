/*
 * A Unity component that exposes two public flags, parallelMode and waitjob.
 */
using UnityEngine;

public class SpringBoneJobManager : MonoBehaviour
{
    public bool parallelMode;
    public bool waitjob;
}
