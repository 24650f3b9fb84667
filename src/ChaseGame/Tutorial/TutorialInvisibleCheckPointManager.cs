/*
 * Wires every listed checkpoint to the common event and, on each phase change, leaves active only
 * the checkpoints set to that phase. Dispose releases the checkpoints and removes the handler.
 */
using UnityEngine;
using System;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// チュートリアルで使用する到達地点の管理
    /// </summary>
    public class TutorialInvisibleCheckPointManager : MonoBehaviour, IDisposable
    {
        [SerializeField]
        TutorialInvisibleCheckPoint[] pointList;

        TutorialCommonEvent commonEvent;


        public void SetEvent(TutorialCommonEvent cmnEvent)
        {
            commonEvent = cmnEvent;

            foreach (var p in pointList)
            {
                 p?.SetEvent(commonEvent);
            }

            commonEvent.OnChangePhase += onChangePhase;
        }

        public void Dispose()
        {
            foreach (var p in pointList)
            {
                p?.Dispose();
            }

            if (commonEvent != null)
            {
                commonEvent.OnChangePhase -= onChangePhase;
            }
        }

        public void onChangePhase(TutorialPhase phase)
        {
            foreach (var p in pointList)
            {
                // Reactivating here is what re-arms a checkpoint that deactivated itself when it
                // was passed.
                p.gameObject.SetActive(p.Phase == phase);
            }
        }
    }
}
