/*
 * Plays a skit animation to completion with the STAFF_MESS output held on. It then plays the next
 * linked skit with the same wait argument, and a null next ends the chain.
 */
using System.Collections;
using UnityEngine;
namespace ChaseGame
{
    class TsubakiEventSkitScene : EventAnim
    {
        [SerializeField] TsubakiEventSkitScene next;
        public override IEnumerator Play(float wait = 0f)
        {
            // スキップとかなし
            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);

            sceneAnim.SetTrigger(animTrigger);
            yield return null;

            yield return new WaitUntil(() => IsComplete);

            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, false);

            yield return next?.Play(wait);
        }
    }
}
