/*
 * Runs tutorial steps by phase: a subclass fills tutorialSteps in InitSteps, and StartStep runs
 * the matching step's ExecPhase as a coroutine.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Tutorial
{
  public abstract class TutorialStepBase
  {
    protected abstract void InitSteps();
    protected List<ATutorialStep> tutorialSteps;

    /// <summary>
    /// コンストラクタ処理
    /// </summary>
    protected TutorialStepBase()
    {
      // Created before InitSteps, which runs here ahead of any subclass constructor body.
      this.tutorialSteps = new List<ATutorialStep>();
      InitSteps();
    }
    /// <summary>
    /// フェイズに対応する処理を開始する
    /// </summary>
    /// <param name="phase"></param>
    /// <returns></returns>
    public virtual IEnumerator StartStep(TutorialPhase phase)
    {
      ATutorialStep tutorialStep = this.tutorialSteps.FirstOrDefault(x => x.Phase == phase);
      yield return tutorialStep.ExecPhase();
    }
  }
}
