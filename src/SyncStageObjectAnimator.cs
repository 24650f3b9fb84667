/*
 * A Unity component that carries only an animator Id settable by callers.
 */
using UnityEngine;

public class SyncStageObjectAnimator : MonoBehaviour, ISyncStageObjectAnimator
{
    public int Id { get; set; }
}
