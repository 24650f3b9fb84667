/*
 * An event reward whose Init only clears the skip request and waits a frame, and whose AddReward
 * grants nothing.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ChaseGame
{
    class TsubakiEventReward : EventReward
    {
        public override IEnumerator Init(ItemIconPool icon, string reward)
        {
            IsSkipRequest = false;

            yield return null;
        }
        protected override void AddReward(string item)
        {
            // 報酬受け渡しはしない
        }
    }
}
