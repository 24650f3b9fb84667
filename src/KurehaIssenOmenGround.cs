/*
 * One ground piece of the warning: it forwards a state to its Animator's State parameter only when
 * the state changes, and it disables itself when an animation ends while the state is Finish.
 */
using UnityEngine;
using static ChaseGame.GameConstants;
/// <summary>
/// 1つの照らす部分（光と煙ひとつ）
/// </summary>
public class KurehaIssenOmenGround : MonoBehaviour
{
    [SerializeField]
    private Animator animator = default;
    public const float Depth = 1.5f;
    private KurehaIssenOmenState State = KurehaIssenOmenState.None;

    public void renewLightIntensity(KurehaIssenOmenState state)
    {
        if (this.State != state) {
            this.State = state;
            this.animator?.SetInteger("State", (int)this.State);
        }
    }

    public void AnimationEnd()
    {
        if (this.State == KurehaIssenOmenState.Finish)
        {
            this.gameObject.SetActive(false);
        }
    }

}
