/*
 * Shows a caution screen for a set time and then leaves the scene through Exit. Start launches
 * CoPartsFlow, which runs CoIn, CoMain and CoOut in that order: it opens the wipe, waits, and then
 * closes the wipe before Exit.
 */
using System.Collections;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.Entry
{
    public class EntryCaution : SceneStackBase
    {

        /// <summary>
        /// The number of seconds the caution stays on screen, settable in the Inspector.
        /// </summary>
        [SerializeField]
        float m_displayTime = 3f;

        private void Start()
        {
            StartCoroutine(CoPartsFlow());
        }
        protected IEnumerator CoPartsFlow()
        {
            yield return CoIn();
            yield return CoMain();
            yield return CoOut();

            Exit();
        }


        protected IEnumerator CoIn()
        {
            //ギミック再生
            ChaseGame.System.GimmickManager.Instance.PlayGimmick(ChaseGame.System.GimmickPattern.Entry,null);

            // TurboSkip skips the opening wipe, so the flow goes straight on to CoMain.
            if (!DebugIO.TurboSkip)
            {
                WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.BG | WipeManager.ScreenFlag.FRONT);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.BG | WipeManager.ScreenFlag.FRONT);
            }
        }

        protected IEnumerator CoMain()
        {
            float currentTime = 0f;
            userData.sceneReturn = true;

            // Adds up frame time until it reaches m_displayTime. At 60 fps with the default 3 s
            // this takes about 180 frames. TurboSkip ends the wait at once, and in debug builds a
            // decide input breaks out early.
            while (currentTime < m_displayTime && !DebugIO.TurboSkip)
            {
                currentTime += Time.deltaTime;
                if (UJKIO.IsDecideTrigger() && Debug.isDebugBuild)
                {
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// This is virtual so a subclass can change how the screen closes. Both layers must finish
        /// wiping before Exit.
        /// </summary>
        protected virtual IEnumerator CoOut()
        {
            WipeManager.Instance.WipeIn(WipeType.Halftone, WipeManager.ScreenFlag.FRONT, false);
            WipeManager.Instance.WipeIn(WipeType.Fade, WipeManager.ScreenFlag.BG, false); // 穴埋め
            yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.BG | WipeManager.ScreenFlag.FRONT);

            Exit();
        }
    }
}
