/*
 * Shows an error message for some entry break types. DispErrorDialog brings in a gray overlay
 * through the Animator, shows a message dialog on the front canvas and waits on it, then takes the
 * overlay away. For break types other than E_LOAD, BREGISTRY and BOLD_VERSION it shows nothing and
 * the coroutine ends at once.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
    namespace Entry
    {
        public class EntryErrorDialog : MonoBehaviour
        {
            [SerializeField]
            private Transform m_frontCanvas = null;
            [SerializeField]
            private Animator m_grayScreenAnimator = null;

            /// <summary>
            /// Every dialog this class creates gets this value, together with
            /// EntrySceneData.TimerObject.
            /// </summary>
            private const float ERROR_MESSAGE_TIME = 10;

            public IEnumerator DispErrorDialog(EntrySceneData.BREAK_ENTEY breakType)
            {

                if (breakType == EntrySceneData.BREAK_ENTEY.E_LOAD ||
                    breakType == EntrySceneData.BREAK_ENTEY.BREGISTRY)
                {
                    SetGrayScreen(true);

                    DialogOperator dialogOperator = MessageDialog.CreateDialog(m_frontCanvas, EntrySceneData.TimerObject,
                        ERROR_MESSAGE_TIME, "ただいま回線が混雑しています", TMPro.TextAlignmentOptions.Center);
                    // Yielding the operator keeps the gray overlay up until the dialog's wait is
                    // over.
                    yield return dialogOperator;

                    SetGrayScreen(false);
                }
                else if(breakType == EntrySceneData.BREAK_ENTEY.BOLD_VERSION)
                {
                    SetGrayScreen(true);

                    DialogOperator dialogOperator = MessageDialog.CreateDialog(m_frontCanvas, EntrySceneData.TimerObject,
                        ERROR_MESSAGE_TIME, "新しいバージョンのソフトで保存された\nデータのため、このゲーム機ではプレーすることができません。\n最新バージョンのソフトで\nプレーしてください。", TMPro.TextAlignmentOptions.Center);
                    yield return dialogOperator;

                    SetGrayScreen(false);
                }
            }


            /// <summary>
            /// The overlay is driven only through the "in" and "out" Animator triggers, so its
            /// controller must define both.
            /// </summary>
            private void SetGrayScreen(bool enable)
            {
                if (enable)
                {
                    m_grayScreenAnimator.SetTrigger("in");
                }
                else
                {
                    m_grayScreenAnimator.SetTrigger("out");
                }
            }
        }
    }
}
