/*
 * Only records the stage name passed to the animation call.
 */
using UnityEngine;

public class EffectUI : MonoBehaviour
{
    public string StageName { get; private set; }

    public void PlayStageNameAnim(string stageName) => StageName = stageName;
}
