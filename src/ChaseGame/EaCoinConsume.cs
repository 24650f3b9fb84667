/*
 * Entry step that opens a billing dialog to charge for play and waits for it. On success it fires
 * the game-start events, resets the entry timer and reports the play start, telling whether the
 * billing type was witharcade. On any other result it breaks the entry with BCONSUME. On both
 * paths the timer system is then handed to the scene's timer_ui object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
  namespace Entry
  {

  public class EaCoinConsume : AEntryPartsBase
  {
    [SerializeField]
    RectTransform m_dialogParent;
    [SerializeField]
    RectTransform m_subParent;
    BillingOperator m_operator;

    protected override IEnumerator CoMain()
    {

            ChaseGame.Timer.TimerObject obj = GameObject.Find("/EntryRoot/FrontCanvas/timer_ui").GetComponent<ChaseGame.Timer.TimerObject>();

      m_operator = BillingDialog.CreateBilling(this.m_dialogParent, this.m_subParent, UJKConsumeType.Charge, EntrySceneData.TimerObject);
            yield return m_operator;

            Debug.Log(string.Format("{0} {1}", m_operator.result.result, m_operator.result.billingType));
      m_operator.Destroy();
      if (m_operator.result.result == BillingResult.Result.Success)
      {
                UJKPlaySession.Instance.GameStartEvent();
                // Paid: a running out of the entry timer no longer breaks the entry.
                if (EntrySceneData.TimerSystem != null)
                {
                    EntrySceneData.TimerSystem.ResetTimer();
                }
        UJKPlaySession.Instance.GamePlayStartEvent(m_operator.result.billingType == BillingType.witharcade );
      }
      else
      {
          EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONSUME;

      }

      // Runs on both the success path and the failure path.
      obj.SetTimerSystem(EntrySceneData.TimerSystem);
    }
  }
  }
}
