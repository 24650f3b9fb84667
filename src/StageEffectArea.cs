/*
 * A Unity component carrying an area Id, which StageEffectAreaDataStore stores as Id + 1.
 */
using UnityEngine;

public class StageEffectArea : MonoBehaviour, IStageEffectArea
{
    public int Id { get; set; }
}
