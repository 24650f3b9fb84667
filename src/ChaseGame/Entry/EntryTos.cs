/*
 * Shows a yes/no choice and waits until the player answers or the entry timer ends, then pauses
 * the timer. Only a YES leaves EntrySceneData.BreakEntry unchanged. NO, EMPTY and ERROR all set it
 * to BCANSEL.
 */
using UnityEngine;
using System.Collections;
using KAMUNITY;


namespace ChaseGame.Entry
{
    public class EntryTOS : AEntryPartsBase
    {
        private enum SelectItem
        {
            NO_ITEM,
            LEFT_ITEM,
            RIGHT_ITEM,
        }

        [SerializeField]
        YesNoSelect m_yesNoSelect;

        CallbackReceiver<YesNoSelect.Result> m_receiver;

        protected override IEnumerator Start()
        {
            // The selection starts in Start, so the receiver exists before CoMain polls it.
            m_receiver = m_yesNoSelect.StartSelect(YesNoSelect.CallbackTiming.ON_CANCELED, YesNoSelect.Mode.EMPTY_CANCELABLE);
            return base.Start();
        }

        protected override IEnumerator CoMain()
        {
            // Without a TimerSystem this waits only for the receiver to finish.
            while ((EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == false || EntrySceneData.TimerSystem == null) && m_receiver.isFinish == false)
            {
                yield return null;
            }

            if (EntrySceneData.TimerSystem != null)
            {
                EntrySceneData.TimerSystem.PauseTimer();
            }
            // The result is taken from the receiver after the wait, whether the wait ended by an
            // answer or by the timer.
            Decide(m_receiver.result);
        }

        void Decide(YesNoSelect.Result res)
        {
            switch (m_receiver.result)
            {
                case YesNoSelect.Result.NO:
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCANSEL;
                    break;
                case YesNoSelect.Result.YES:
                    break;
                case YesNoSelect.Result.EMPTY:
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCANSEL;
                    break;
                case YesNoSelect.Result.ERROR:
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCANSEL;
                    break;
                default: break;
            }
        }
    }
}
