/*
 * Runs the basic-action tutorial chapter as a list of steps. Each step is a nested ATutorialStep
 * subclass that reports its TutorialPhase and supplies coroutines. InitSteps fills tutorialSteps
 * in this order: intro, camera turn, camera back to front, trackpad info, walk, jump, slide, dash
 * and end. The camera steps poll the camera's local yaw. Walk, jump and slide each target one
 * entry of the stage's CheckPointList and attach the checkpoint and destination handlers only
 * while they wait. The dash step fills the dash gauge and waits for it to drop.
 */
using ChaseGame.Plugin;
using ChaseGame.Project;
using ChaseGame.Struct;
using ChaseGame.System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace ChaseGame.Tutorial
{
	public class TutorialBasicAction : TutorialStepBase
	{
		private const float stepTime = 20.0f;
		private const int ChapterNo = 1;


		/// <summary>
		/// Every member has an explicit number, so reordering or inserting members does not change
		/// existing values.
		/// </summary>
		public enum Section
		{
			ReadyGo = 0,
			CameraControll = 1,
			CameraForward = 2,
			Fingering = 3,
			CharaMove = 4,
			Jump = 5,
			Sliding = 6,
			Dash = 7,
			Skill1 = 8,
			Skill2 = 9,
			BasicActionEnd = 10,
			Finish = 11,
			Defeat_Chase =12,
		}

		// ステップの登録
		protected override void InitSteps()
		{
			// Clearing first means a repeated call rebuilds the list instead of appending a second
			// copy of every step.
			tutorialSteps.Clear();
			tutorialSteps.Add(new BasicActionIn());
			tutorialSteps.Add(new BasicActionCamera());
			tutorialSteps.Add(new BasicActionCameraForword());
			tutorialSteps.Add(new BasicActionFingering());
			tutorialSteps.Add(new BasicActionWalk());
			tutorialSteps.Add(new BasicActionJump());
			tutorialSteps.Add(new BasicActionSliding());
			tutorialSteps.Add(new BasicActionDash());
			tutorialSteps.Add(new BasicActionEnd());
		}




		//-------------------------------------------------
		// 導入
		//-------------------------------------------------
		private class BasicActionIn : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_In; } }

			protected override IEnumerator ProcPhase()
			{
				// The intro step only yields for one frame.
				yield return null;

			}
		
		}

		//-------------------------------------------------
		// カメラ操作説明
		//-------------------------------------------------

		private class BasicActionCamera : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Camera; } }

			protected override IEnumerator ProcPhase()
			{
                yield return CoWaitFinishStep(true, () =>
                {
	                // Yaw between 165 and 195 degrees means the camera has been turned about 180
	                // degrees, give or take 15. For example, 170 passes and 200 does not.
	                return (165f <= m_camera.transform.localEulerAngles.y) && (m_camera.transform.localEulerAngles.y <= 195f);
                });
                // Player camera control is switched off once the turn is detected, followed by a
                // one-second pause before the step ends.
                m_camera.IsControllableByPlayer = false;
            
                yield return new WaitForSeconds(1f);
            }
		}

		//-------------------------------------------------
		// カメラを正面に戻す説明
		//-------------------------------------------------
		private class BasicActionCameraForword : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_CameraForward; } }

			protected override IEnumerator ProcPhase()
            {
                // The arrow points at CheckPointList[0], the same checkpoint the walk step uses
                // next.
                PlayerBPU.Player.ShowArrow(TutoData.TutorialStageMng.CheckPointList[0].transform, PlayerCharaEffects.ArrowDisplayType.OBJECTIVE);
                yield return CoWaitFinishStep(true, () =>
                {
                    // localEulerAngles.y lies in the range 0 to 360, so "facing front within 5
                    // degrees" needs two tests. For example, 3 passes the first test, 358 passes
                    // the second and 10 fails both.
                    return (m_camera.transform.localEulerAngles.y <= 5f) || (355f <= m_camera.transform.localEulerAngles.y);
                });
            }
		}


		//-------------------------------------------------
		// カメラトラックパッドの説明
		//-------------------------------------------------
		private class BasicActionFingering : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Fingering; } }

			protected override IEnumerator ProcPhase()
			{
				// The trackpad explanation animates in, the step waits for a Decision trigger, and
				// then the explanation animates out.
				TutoData.TutorialUI.InfoCameraTrackPad.Display(TutorialInfoCameraTrackPad.Animation.IN);
				
				yield return CoWaitFinishStep(false, () =>
				{
					return UJKIO.IsTrigger(BooleanInputType.Decision);
				});
				
				TutoData.TutorialUI.InfoCameraTrackPad.Display(TutorialInfoCameraTrackPad.Animation.OUT);
			}
		}


		//-------------------------------------------------
		// 歩く
		//-------------------------------------------------

		private class BasicActionWalk : ATutorialStep
		{
			/// <summary>
			/// This field is set in PhaseStart and read in ProcPhase, so ProcPhase relies on
			/// PhaseStart having run first.
			/// </summary>
			CheckPointMlapi check;

			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Walk; } }

			protected override IEnumerator PhaseStart()
			{
				check = TutoData.TutorialStageMng.CheckPointList[0];

				yield return StartProc();

				// Subtracting the player's rigidbody position from the checkpoint position gives
				// the direction from player to checkpoint, which the camera is made to look along.
				m_camera.Look(check.transform.position - PlayerBPU.Rigidbody.position);

				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
            {
                PlayerBPU.Player.ShowArrow(check.transform, PlayerCharaEffects.ArrowDisplayType.OBJECTIVE);

                // Both handlers are attached only around the wait and detached right after, so
                // they do not fire again during later steps.
                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination += PlayGoodAnimation;
                check.OnChangeCheckPoint += OnCheckPoint;

                yield return CoWaitFinishStep(false);

                check.OnChangeCheckPoint -= OnCheckPoint;
                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination -= PlayGoodAnimation;
            }
		}



		//-------------------------------------------------
		// ジャンプ
		//-------------------------------------------------

		private class BasicActionJump : ATutorialStep
		{
			CheckPointMlapi check;

			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Jump; } }

			protected override IEnumerator PhaseStart()
			{
				check = TutoData.TutorialStageMng.CheckPointList[1];
				// The jump step targets the second checkpoint. Apart from that index and the
				// one-second delay in ProcPhase, it follows the same pattern as the walk step.
				yield return StartProc();


				m_camera.Look(check.transform.position - PlayerBPU.Rigidbody.position);

				yield return CoProcDialogFinish();
			}

			
			protected override IEnumerator ProcPhase()
            {
	            PlayerBPU.Player.ShowArrow(check.transform, PlayerCharaEffects.ArrowDisplayType.OBJECTIVE);
                // The handlers are attached only after this one-second delay, so events raised
                // during that second are not handled by this step.
                yield return new WaitForSeconds(1.0f);

                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination += PlayGoodAnimation;
                check.OnChangeCheckPoint += OnCheckPoint;

                yield return CoWaitFinishStep(false);

                check.OnChangeCheckPoint -= OnCheckPoint;
                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination -= PlayGoodAnimation;
            }
		}


		//-------------------------------------------------
		// スライディング
		//-------------------------------------------------

		private class BasicActionSliding : ATutorialStep
		{
			CheckPointMlapi check;

			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Sliding; } }

			protected override IEnumerator PhaseStart()
			{
				// The slide step uses the third checkpoint, with the same delay and handler
				// attachment as the jump step.
				check = TutoData.TutorialStageMng.CheckPointList[2];
				yield return StartProc();


				m_camera.Look(check.transform.position - PlayerBPU.Rigidbody.position);

				yield return CoProcDialogFinish();
			}

			
			protected override IEnumerator ProcPhase()
            {
	            PlayerBPU.Player.ShowArrow(check.transform, PlayerCharaEffects.ArrowDisplayType.OBJECTIVE);
                yield return new WaitForSeconds(1.0f);

                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination += PlayGoodAnimation;
                check.OnChangeCheckPoint += OnCheckPoint;

                yield return CoWaitFinishStep(false);

                check.OnChangeCheckPoint -= OnCheckPoint;
                TutoData.EventHub.TutorialCommonEventHub.OnReachDistination -= PlayGoodAnimation;
            }
		}


		//-------------------------------------------------
		// ダッシュ
		//-------------------------------------------------

		private class BasicActionDash : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_Dash; } }

			protected override IEnumerator PhaseStart()
			{

				// FirstOrDefault gives null when no section entry matches this phase, and that
				// null is passed on to StepInit.
				m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
				yield return StepInit(m_sectionData, Phase, true);

				// The camera is aimed at the tutorial charge point rather than at a checkpoint.
				var pointTrans = TutoData.TutorialStageMng.chargePointInTutorial;

				m_camera.Look(pointTrans.transform.position - PlayerBPU.Rigidbody.position);



				// ダイアログ完了コールバック登録
                TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent += InfoUseDash;

				// ダイアログ終了待ち
				yield return new WaitUntil(() => TutoData.TutorialUI.InfoDialog.IsFinish);

				// ダイアログ完了コールバック登録解除
                TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent -= InfoUseDash;


				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
                var dash = gameMainDataStores.RuleJudgements.DashGauge;
                // The gauge is applied with 100 for this player before the wait, so the player
                // starts the check with a filled gauge.
                dash.ClientApply(playerEntryNo, false, 100);

                yield return CoWaitFinishStep(true, () =>
                {
	                // The step waits until the gauge rate falls to 50 or below. For example, a
	                // gauge spent from 100 to 50 satisfies it.
	                return (dash.GaugeRate(playerEntryNo) <= 50);
                });
            }

			void InfoUseDash(int page)
			{
			}
		}

		
		//-------------------------------------------------
		// 終了
		//-------------------------------------------------

		private class BasicActionEnd : ATutorialStep
		{
			public override TutorialPhase Phase { get { return TutorialPhase.BasicAction_End; } }

			protected override IEnumerator ProcPhase()
			{
				// The end step finishes once the info dialog reports IsFinish.
				yield return new WaitUntil(() => TutoData.TutorialUI.InfoDialog.IsFinish);
			}
		}


	}
}
