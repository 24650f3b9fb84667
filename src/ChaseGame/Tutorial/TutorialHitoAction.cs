/*
 * Builds the human-role rule tutorial as an ordered list of step objects, where InitSteps fixes
 * the order in which phases are taken. Each step may stage the scene in PhaseStart (teleporting
 * the player, aiming the camera, running screen wipes, showing dialog) and then blocks in
 * ProcPhase until a goal is met. Goals end either through an event handler setting IsStepFinish or
 * through a predicate polled by CoWaitFinishStep. The steps share the base's gameMainDataStores,
 * PlayerBPU, TutoData and m_camera. Handlers are attached just before a wait and detached right
 * after, so they only react during that step.
 */
using System.Collections;
using ChaseGame.System;
using System.Linq;
using UnityEngine;

namespace ChaseGame.Tutorial
{
	public class TutorialHitoAction : TutorialStepBase
	{
		protected override void InitSteps()
		{
			// Clearing first means a repeated InitSteps call rebuilds the list instead of
			// appending a second copy of every step.
			tutorialSteps.Clear();
			tutorialSteps.Add(new RuleIn());
			tutorialSteps.Add(new RuleHitoIn());
			// The check point step comes before the charge point step because the charge point
			// step re-checks the last two check points itself before charging.
			tutorialSteps.Add(new RuleHitoCheckPoint());
			tutorialSteps.Add(new RuleHitoChargePoint());
			tutorialSteps.Add(new RuleHitoRoleChange());
			tutorialSteps.Add(new RuleHitoGetItem());
			tutorialSteps.Add(new RuleHitoUseItem());
			tutorialSteps.Add(new RuleHitoEscape());
			tutorialSteps.Add(new RuleHitoEnd());
		}

		/// <summary>
		/// ProcPhase yields one frame and ends, so this step adds nothing beyond what the base does
		/// for its phase.
		/// </summary>
		private class RuleIn : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_RuleIn;

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}

		private class RuleHitoIn : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoRuleIn;
			protected override IEnumerator PhaseStart()
			{
				UJKAudio.PlaySfx("SFX_BTL_TUTORIAL3");
				WipeManager.Instance.WipeIn(WipeType.FadeToAlpha, WipeManager.ScreenFlag.Top);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top);
				// Unchecks every check point so the following check point step starts from a clean
				// state.
				gameMainDataStores.CheckPointStore.ServerAllCheckClear();
				// Teleports the player to friend spawn point 3; the one-frame yield comes before
				// anything else reads the position.
				PlayerBPU.Rigidbody.position = TutoData.TutorialStageMng.FriendSpawnPoint[3].position;
				yield return null;
				// FirstOrDefault gives null when no section has this phase, and that null is
				// passed on to StepInit unchanged.
				m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
				yield return StepInit(m_sectionData, Phase);
				yield return new WaitForSeconds(0.2f);

				// Box 0 is stocked with item 4, the id that the get-item and use-item steps wait
				// for.
				gameMainDataStores.ItemDataStore.SetBoxItemId(0, 4);
				TutoData.EventHub.TutorialUIEventHub.OnChangeRoleFinished(GameConstants.Role.Hito);
				var toCheckPoint = TutoData.TutorialStageMng.CheckPointList[3].transform.position - PlayerBPU.Rigidbody.position;

				//チュートリアルの次の文がCPを指しているように、視点を移動する。
				m_camera.Look(toCheckPoint);

				//その方角にキャラを向かせる。
				toCheckPoint.y = 0.0f;
				// With y zeroed, Angle gives an unsigned yaw from world forward and the cross
				// product's y supplies the sign: for (1,0,0) the cross is (0,1,0), giving +90,
				// while for (-1,0,0) its y is -1, giving -90.
				float dir = Vector3.Angle(Vector3.forward, toCheckPoint);
				Vector3 cross = Vector3.Cross(Vector3.forward, toCheckPoint);
				Vector3 angle = Vector3.zero;
				angle.y = dir * (cross.y < 0 ? -1 : 1);

				PlayerBPU.ChaseCharaBody.gameObject.transform.eulerAngles = angle;

				yield return new WaitForSeconds(0.5f);

				// The screen is revealed only after the camera and body already face the check
				// point.
				WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Top);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top);

				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}

		private class RuleHitoGetItem : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoGetItem;

			protected override IEnumerator ProcPhase()
			{
				// The arrow points the player at item box 0.
				PlayerBPU.Player.ShowArrow(gameMainDataStores.ItemDataStore.itemBoxes[0].Transform, PlayerCharaEffects.ArrowDisplayType.Enemy);
				// Both handlers stay attached only while the step waits and are removed once it
				// finishes.
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem += stepEnd;
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem += TutoData.EventHub.TutorialUIEventHub.OnPlayerGetItem;
				yield return CoWaitFinishStep();
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem -= TutoData.EventHub.TutorialUIEventHub.OnPlayerGetItem;
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem -= stepEnd;
			}
			private void stepEnd(int entryNum, int itemId)
			{
				// Only the local player picking up item 4 ends the step; other entries or items
				// are ignored.
				if (PlayerBPU.EntryNumber == entryNum && itemId == 4)
				{
					this.IsStepFinish = true;
				}
			}
		}
		private class RuleHitoUseItem : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoUseItem;

			protected override IEnumerator PhaseStart()
			{
				// アイテム降ってくるから、アイテム展開。
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem += TutoData.EventHub.TutorialUIEventHub.OnPlayerGetItem;
				// Box 0 is restocked with item 4 before being opened, so the item the player must
				// use matches stepEnd's itemId check.
				gameMainDataStores.ItemDataStore.SetBoxItemId(0, 4);
				gameMainDataStores.ItemDataStore.ServerOpenItemBox(0, gameMainDataStores.ItemDataStore.itemBoxes[0]);

				yield return StartProc();
				TutoData.EventHub.TutorialUIEventHub.OnChangeRoleFinished(GameConstants.Role.Hito);
				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				// Ends when the local player uses item 4.
				gameMainDataStores.ItemDataStore.OnUseItem += stepEnd;
				yield return CoWaitFinishStep();
				// Clears the player's held item after use.
				gameMainDataStores.ItemDataStore.ResetPlayerPossessItem();
				gameMainDataStores.ItemDataStore.OnPlayerUpdateItem -= TutoData.EventHub.TutorialUIEventHub.OnPlayerGetItem;
				gameMainDataStores.ItemDataStore.OnUseItem -= stepEnd;
				// Camera, movement and UI input are switched off while the closing text is shown,
				// and the step returns only once the dialog reports finished.
				SetEnableCamera(false);
				SetEnableInput(false);
				SetEnableUIInput(false);
				TutoData.TutorialUI.InfoDialog.SetText("Hito_Rule_UseItem_End", TutorialInfoGoal.TargetMark.None);
				yield return new WaitUntil(() => TutoData.TutorialUI.InfoDialog.IsFinish);
			}
			private void stepEnd(int entryNum, int itemId)
			{
				if (PlayerBPU.EntryNumber == entryNum && itemId == 4)
				{
					this.IsStepFinish = true;
				}
			}
		}
		private class RuleHitoCheckPoint : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoCheckPoint;

			protected override IEnumerator PhaseStart()
			{
				gameMainDataStores.CheckPointStore.ServerAllCheckClear();
				m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
				yield return StepInit(m_sectionData, Phase);

				var toCheckPoint = TutoData.TutorialStageMng.CheckPointList[3].transform.position - PlayerBPU.Rigidbody.position;
				//チュートリアルの次の文がCPを指しているように、視点を移動する。
				m_camera.Look(toCheckPoint);

				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				// Only the last two entries of CheckPointList are considered (for a list of 5,
				// indexes 3 and 4). The predicate is true only when both are checked. ShowArrow is
				// called every time a closer unchecked one is found, so the last call points at
				// the nearest.
				yield return CoWaitFinishStep(true, () =>
				{
					bool isFinish = true;
					float min = float.MaxValue;
					int count = 0;
					foreach (var cp in TutoData.TutorialStageMng.CheckPointList)
					{
						if (!cp.Checked && count >= TutoData.TutorialStageMng.CheckPointList.Count - 2)
						{
							// Squared distance is enough here because it is only compared against
							// the running minimum.
							float len = Vector3.SqrMagnitude(PlayerBPU.Rigidbody.position - cp.transform.position);
							isFinish = false;
							if (len < min)
							{
								min = len;
								PlayerBPU.Player.ShowArrow(cp.transform, PlayerCharaEffects.ArrowDisplayType.Enemy);
							}
						}

						count++;
					}
					return isFinish;
				});

				// Each check point in the list is passed to the rule judgement with a callback
				// that marks it as checked by this player on the server.
				foreach (var cp in TutoData.TutorialStageMng.CheckPointList)
				{
					gameMainDataStores.RuleJudgements.CheckPoint.Check(cp.CheckPointID, PlayerBPU.EntryNumber, PlayerBPU.TeamMember.Role, PlayerBPU.TeamMember.Team, () =>
					{
						gameMainDataStores.CheckPointStore.ServerCheck(cp.CheckPointID, PlayerBPU.EntryNumber);
					});
				}
			}
		}
		private class RuleHitoChargePoint : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoChargePoint;

			protected override IEnumerator PhaseStart()
			{
				m_camera.Look(TutoData.TutorialStageMng.ChargePointInTutorial.transform.position - PlayerBPU.Rigidbody.position);
				// Sets the battle timer to 60.
				gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft(60);
				yield return StartProc();
				yield return CoProcDialogFinish();
			}

			protected override IEnumerator ProcPhase()
			{
				// As in the previous step, only the last two check points (count at least Count -
				// 2) go through the rule judgement.
				int count = 0;

				foreach (var cp in TutoData.TutorialStageMng.CheckPointList)
				{
					if (count >= TutoData.TutorialStageMng.CheckPointList.Count - 2)
					{
						gameMainDataStores.RuleJudgements.CheckPoint.Check(cp.CheckPointID, PlayerBPU.EntryNumber, PlayerBPU.TeamMember.Role, PlayerBPU.TeamMember.Team, () =>
						{
							gameMainDataStores.CheckPointStore.ServerCheck(cp.CheckPointID, PlayerBPU.EntryNumber);
						});
					}
					count++;
				}
				// Seeds the master key score directly; the wait below ends once the team's
				// MasterKeyPower reaches 1000.
				gameMainDataStores.MasterKeyStore.ServerDebugScore(930, 0);
				PlayerBPU.Player.ShowArrow(TutoData.TutorialStageMng.ChargePointInTutorial, PlayerCharaEffects.ArrowDisplayType.Enemy);
				yield return CoWaitFinishStep(true, () =>
				{
					return gameMainDataStores.MasterKeyStore.MasterKeyPower(PlayerBPU.TeamMember.Team) >= 1000;
				});
				// Holds for one second after the goal is reached before the step ends.
				yield return new WaitForSeconds(1.0f);
			}
		}
		private class RuleHitoRoleChange : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoRoleChange;

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}
		private class RuleHitoEscape : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_HitoEscape;

			protected override IEnumerator PhaseStart()
			{
				UJKAudio.PlaySfx("SFX_BTL_TUTORIAL3");
				WipeManager.Instance.WipeIn(WipeType.FadeToAlpha, WipeManager.ScreenFlag.Top);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);
				m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
				yield return StepInit(m_sectionData, Phase);
				// Teleports the player to the stage start point; the yield follows before the
				// direction to the escape button is measured.
				PlayerBPU.Rigidbody.position = TutoData.TutorialStageMng.StartPoint.position;
				yield return null;

				Vector3 toCheckPoint = gameMainDataStores.EscapeButtonStore.EscapeButton.Transform.position - PlayerBPU.Rigidbody.position;

				m_camera.Look(toCheckPoint);

				//その方角にキャラを向かせる。
				toCheckPoint.y = 0.0f;
				float dir = Vector3.Angle(Vector3.forward, toCheckPoint);
				Vector3 cross = Vector3.Cross(Vector3.forward, toCheckPoint);
				Vector3 angle = Vector3.zero;
				// Same signed yaw as in RuleHitoIn, here aimed at the escape button.
				angle.y = dir * (cross.y < 0 ? -1 : 1);

				PlayerBPU.ChaseCharaBody.gameObject.transform.eulerAngles = angle;

				WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);
				yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Top | WipeManager.ScreenFlag.Bottom);
				// OnProceedText is attached only while the dialog runs, so the escape button is
				// enabled when the dialog reports page 2.
				TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent += OnProceedText;
				yield return CoProcDialogFinish();
				TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent -= OnProceedText;
			}

			private void OnProceedText(int page)
			{
				if (page is 2)
				{
					gameMainDataStores.EscapeButtonStore.EscapeButton.SetEnable(true);
				}
			}

			protected override IEnumerator ProcPhase()
			{
				// The counter starts at 1, so EnemySpawnPoint[0] is never used. With 3 spawn
				// points, the first two enemy CPUs go to points 1 and 2, and any further enemy CPU
				// goes to (3,0,0).
				int enemyCpuCnt = 1;
				foreach (var cpu in this.cpuManager.CpuAgents)
				{
					// Only CPUs on a team other than the player's are enabled and moved.
					if (PlayerBPU.TeamMember.Team != cpu.CpuAgentBrain.PlayerUnit.TeamMember.Team)
					{
						cpu.CpuAgentBrain.IsEnable = true;
						if (enemyCpuCnt < TutoData.TutorialStageMng.EnemySpawnPoint.Length)
						{
							cpu.CpuAgentBrain.PlayerUnit.Rigidbody.position = TutoData.TutorialStageMng.EnemySpawnPoint[enemyCpuCnt].position;
							enemyCpuCnt++;
						}
						else
						{
							cpu.CpuAgentBrain.PlayerUnit.Rigidbody.position = Vector3.right * 3.0f;
						}
					}
				}

				PlayerBPU.Player.ShowArrow(gameMainDataStores.EscapeButtonStore.EscapeButton.Transform, PlayerCharaEffects.ArrowDisplayType.Enemy);
				// Assigning null drops every handler already on the button, so only onEscapeButton
				// reacts during this step.
				gameMainDataStores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer = null;
				gameMainDataStores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer += onEscapeButton;
				yield return CoWaitFinishStep();
				gameMainDataStores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer -= onEscapeButton;
			}

			private void onEscapeButton(IEscapeButton escapeButton, Collider collider)
			{
				// Maps the entering collider to its unit; only the local player's entry ends the
				// step.
				var ply = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(u => u.CurrentCollider == collider);
				if (ply.EntryNumber == playerEntryNo)
				{
					this.IsStepFinish = true;
				}
			}
		}
		private class RuleHitoEnd : ATutorialStep
		{
			public override TutorialPhase Phase => TutorialPhase.ExplainRule_End;

			protected override IEnumerator ProcPhase()
			{
				yield return null;
			}
		}
	}
}
