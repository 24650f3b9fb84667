/*
 * Entry step that opens a check-in dialog for the scanned card when Paseli is enabled, then
 * records in HasEaCoinError whether the check-in succeeded. Without Paseli it only notifies the
 * end of the entry, and with no operator the step counts as an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
  namespace Entry
  {
  public class EaCoinCheckIn : AEntryPartsBase
  {
    [SerializeField]
    RectTransform m_dialogParent;
    BillingCheckinOperator m_operator;
    protected override IEnumerator Start()
    {
      yield return base.Start();
    }

    protected override IEnumerator CoMain()
    {
            if (UJKPlaySession.Instance.IsPaseliEnable())
            {
                //エラーがでたらダイアログがでるようにして終了する
                Debug.Log("<color=yellow>checkin</color>");
                
                ChaseGame.Timer.TimerObject obj = GameObject.Find("/EntryRoot/FrontCanvas/timer_ui").GetComponent<ChaseGame.Timer.TimerObject>();
                m_operator = BillingDialog.CreateCheckin(this.m_dialogParent, EntrySceneData.CardPass, obj);
                // Suspends until the operator, used as a yield instruction, completes.
                yield return m_operator;

                Debug.Log(string.Format("{0} {1}", m_operator.isChekinSuccess, m_operator.result));
            }
            else
            {
                UJKPlaySession.Instance.NoticeEntryEnd();
            }

      // A null operator means no check-in ran, which is also treated as an error.
      if(m_operator != null)
      {
        if (m_operator.isChekinSuccess == true)
        {
          EntrySceneData.HasEaCoinError = false;
    }
    else
    {
      EntrySceneData.HasEaCoinError = true;
    }
        // Destroyed only after its success flag has been read.
        m_operator.Destroy();
        m_operator = null;
      }
      else
      {
        EntrySceneData.HasEaCoinError = true;
      }
      //文言ながれ終わったらExit
      yield return new WaitForSeconds(1);
    }
  }
  }
}
