/*
 * Builds the opening tutorial as five steps. An empty entry step is followed by a cut scene step
 * that plays a timeline and waits for it to end, then a dialog step, then a comic step that keeps
 * the comic visible until it reports finished, and finally an empty closing step. The cut scene
 * step switches the player unit root into cut scene mode before playback and back out after the
 * timeline's model is removed.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
	public class TutorialIntroduction : TutorialStepBase
	{
		protected override void InitSteps()
		{
			tutorialSteps.Clear();
			tutorialSteps.Add(new IntroductionIn());
			tutorialSteps.Add(new IntroductionCutScene());
			tutorialSteps.Add(new IntroductionMain());
			tutorialSteps.Add(new IntroductionComic());
			tutorialSteps.Add(new IntroductionEnd());
		}

		private class IntroductionIn : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.Introduction_In;
			TutorialComic TutorialComic;

			protected override IEnumerator ProcPhase()
			{
				var gameMainDataStores = TutoData.EventHub.GameMainDataStores;
				var battleTeamStore = gameMainDataStores.BattleTeamStore;
				yield return null;
			}
		}

		private class IntroductionCutScene : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.Introduction_CutIn;

			protected override IEnumerator ProcPhase()
			{
				//イントロカメラ移動 
				BattlePlayerUnitRoot playerUnitRoot = Object.FindObjectOfType<BattlePlayerUnitRoot>();
				// Cut scene mode is turned on before the timeline plays and turned off only after
				// it ends and its model is removed.
				playerUnitRoot.CutScene(true);
				EffectUI battleNameText = Object.FindObjectOfType<EffectUI>();
				// When no EffectUI is in the scene, the stage name animation is skipped.
				if (battleNameText != null)
				{
					battleNameText.PlayStageNameAnim("Tutorial");
				}
				yield return null;
				PlayableDirector playableDirector = TutoData.TutorialCutMng.Play("TutorialStart");
				yield return null;

				// The wipe-out starts after playback begins, so the screen opens onto the running
				// cut.
				WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);

				//カットが終了してから返すためにここで宣言
				while (playableDirector.time < playableDirector.duration)
				{
					yield return null;
				}
				playableDirector.Stop();
				//ここでカットシーン用のモデルを削除
				TutoData.TutorialCutMng.DestroyModel(0);
				//ここでカメラを戻す
				playerUnitRoot.CutScene(false);
			}
		}

		private class IntroductionMain : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.Introduction_Main;

			protected override IEnumerator PhaseStart()
			{
				WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);

				yield return StartProc();

				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}

		private class IntroductionComic : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.Introduction_Comic;
			TutorialComic TutorialComic;

			protected override IEnumerator PhaseStart()
			{
				// Passing true lets the search find the comic while it is inactive, which it must
				// be because ProcPhase is what activates it.
				TutorialComic = Object.FindObjectOfType<TutorialComic>(true);
				yield return StartProc();
				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				// The comic object is shown only while waiting for IsFinish and is hidden again
				// afterwards.
				TutorialComic.gameObject.SetActive(true);
				yield return new WaitUntil(() =>
				{
					return TutorialComic.IsFinish;
				});
				TutorialComic.gameObject.SetActive(false);
			}
		}

		private class IntroductionEnd : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.Introduction_End;

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}
	}
}
