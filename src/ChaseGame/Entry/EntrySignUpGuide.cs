/*
 * Entry screen that shows the player's card number as a user code in groups of four and waits for
 * the player to move on. Start formats the code and hooks the skip button to a flag. CoMain polls
 * that flag, the N key and the decide trigger every frame, and pauses the timer when one of them
 * fires. CoOut plays the out animations and waits for each to reach FADE_ANIMATION_TIME.
 */
using System.Collections;
using System.Text;
using KAMUNITY;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Entry
{
    public class EntrySignUpGuide : AEntryPartsBase
    {
        [SerializeField]
        TextMeshProUGUI m_cardNumberText;

        [SerializeField]
        Button skipButton;

        bool pushButton;

        protected override IEnumerator Start()
        {
            // The capacity, 17, is also passed as the buffer size to the converter.
            var cardNumber = new StringBuilder(17);
            Cardnumber.ConvertCardNumberToUserCode(UJKPlaySession.Instance.cardUid.type, UJKPlaySession.Instance.cardUid.uid, cardNumber, cardNumber.Capacity);
            var tmp = cardNumber.ToString();
            // Insert positions account for the spaces already added. A 16-character code becomes
            // four groups of four split by three spaces. A code shorter than 12 characters would
            // make the last Insert throw.
            tmp = tmp.Insert(4, " ");
            tmp = tmp.Insert(9, " ");
            tmp = tmp.Insert(14, " ");
            m_cardNumberText.text = tmp;
            pushButton = false;
            skipButton.onClick.AddListener(NextStep);
            yield return base.Start();
        }
        protected override IEnumerator CoMain()
        {
            skipButton.interactable = true;
            UJKIO.SetBoolean(BooleanOutputType.Screen, true);
            // Without a TimerSystem this loop never times out and waits for input only.
            while (EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == false || EntrySceneData.TimerSystem == null)
            {
                if (Input.GetKeyDown(KeyCode.N) || UJKIO.IsDecideTrigger() || pushButton)
                {
                    if (EntrySceneData.TimerSystem != null)
                    {
                        EntrySceneData.TimerSystem.PauseTimer();
                    }
                    // キーSEを鳴らす
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    yield break;
                }
                yield return null;
            }
            // Reached only when the timer finishes; the input path leaves earlier through yield
            // break.
            skipButton.interactable = false;
        }

        protected override IEnumerator CoOut()
        {
            UJKIO.SetBoolean(BooleanOutputType.Screen, false);
            if (m_allInOutAnimatior != null)
            {
                for (int i = 0; i < m_allInOutAnimatior.Length; i++)
                {
                    m_allInOutAnimatior[i].SetTrigger("out");
                }
                yield return new WaitForSeconds(0.5f);
                for (int i = 0; i < m_allInOutAnimatior.Length; i++)
                {
                    int layerIndex = m_allInOutAnimatior[i].GetLayerIndex(ANIMATOR_BASE_LAYER);
                    var info = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                    while (info.normalizedTime < FADE_ANIMATION_TIME)
                    {
                        yield return null;
                        info = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                    }
                }
            }
        }


        void NextStep()
        {
            pushButton = true;
        }
    }
}
