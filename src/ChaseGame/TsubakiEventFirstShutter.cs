/*
 * Opens the first-time shutter only after it has closed and stayed closed for requireTime since
 * startTime. For example, closing 1.2 seconds in with requireTime 3 means 1.8 more seconds of
 * waiting. The STAFF_MESS output stays on meanwhile.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
    public class TsubakiEventFirstShutter : EventShutter
    {
        public override IEnumerator Open()
        {
            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);

            yield return new WaitUntil(() => IsClosed);

            var remainTime = requireTime - (Time.time - startTime);

            if (remainTime > 0)
            {
                yield return new WaitForSeconds(remainTime);
            }

            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, false);

            anim.SetTrigger(animOpenTrigger);

            IsClosed = false;

            yield return new WaitUntil(() => IsOpened);
        }
    }
}
