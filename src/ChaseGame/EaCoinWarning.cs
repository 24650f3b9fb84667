/*
 * Entry step whose main phase only waits one second, leaving the timer, sound and fade-out work to
 * the base flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
  namespace Entry
  {

  public class EaCoinWarning : AEntryPartsBase
  {
    [SerializeField]
    RectTransform m_dialogParent;
    BillingCheckinOperator m_operator;

    protected override IEnumerator CoMain()
    {
      yield return new WaitForSeconds(1);
    }
  }
  }
}
