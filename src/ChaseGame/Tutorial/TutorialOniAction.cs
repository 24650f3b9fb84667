/*
 * Runs the chase-attack part of the tutorial as six ATutorialStep steps, listed by InitSteps in a
 * fixed order: introduction, a first attack on a CPU, using a skill, switching to the second
 * skill, a free attack, and a closing dialog. In each step, PhaseStart stages the scene (wipes,
 * teleports, camera, facing) and runs the dialog. ProcPhase enables the target's CPU and waits in
 * CoWaitFinishStep until a condition holds. Steps reach the stage, UI, timer and event hub through
 * the static TutoData properties. After an attack, the target is parked and its down state reset.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using ChaseGame.System;

/// <summary>
/// 鬼アクション説明処理クラス
/// </summary>
namespace ChaseGame.Tutorial
{
    public class TutorialOniAction : TutorialStepBase
    {
        private const int ChapterNo = 2;

        /// <summary>
        /// ステップ情報初期化処理
        /// </summary>
        protected override void InitSteps()
        {
            // Clearing first keeps repeated InitSteps calls from stacking duplicate steps; each
            // call also creates fresh step instances, so their flags start out false.
            tutorialSteps.Clear();
            tutorialSteps.Add(new RuleOniIn());
            tutorialSteps.Add(new RuleOniAttack());
            tutorialSteps.Add(new RuleOniUseSkill());
            tutorialSteps.Add(new RuleOniChangeSkill());
            tutorialSteps.Add(new RuleOniFreeAttack());
            tutorialSteps.Add(new RuleOniOut());
        }

        /// <summary>
        /// セクション
        /// </summary>
        public enum Section
        {
            StartRuleInfo,     //ルール説明開始
            OniAttackTuto       //攻撃チュートリアル開始
        }

        /// <summary>
        /// 鬼ごっこ説明
        /// </summary>
        private class RuleOniIn : ATutorialStep
        {
            /// <summary>
            /// チュートリアルフェーズ
            /// </summary>
            public override TutorialPhase Phase
            {
                // This Phase value is the key used to find the step's section entry in
                // m_tutorialDataSet.section.
                get { return TutorialPhase.ExplainRule_OniIn; }
            }

            /// <summary>
            /// フェーズ内スタート
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator PhaseStart()
            {
                // The wipe covers the main screen, and the teleport and camera turn below happen
                // while the view is hidden.
                UJKAudio.PlaySfx("SFX_BTL_TUTORIAL3");
                WipeManager.Instance.WipeIn(WipeType.Settei, WipeManager.ScreenFlag.MAIN, false);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);

                // The player is moved to ForceMovePoint[4], so the stage must provide at least
                // five force-move points.
                PlayerBPU.Rigidbody.position = TutoData.TutorialStageMng.ForceMovePoint[4].position;

                //カメラが追従するBodyが決まるまで待つ
                yield return null;

                // This is the direction from the player to the first enemy spawn point. It aims
                // the camera now, and once flattened it sets both characters' facing.
                Vector3 vecToEnemy = TutoData.TutorialStageMng.EnemySpawnPoint[0].position - PlayerBPU.Rigidbody.position;
                m_camera.Look(vecToEnemy);

                yield return new WaitForSeconds(0.3f);

                //データを取得する
                m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);

                //チュートリアル初期化処理
                yield return StepInit(m_sectionData, Phase, true);

                yield return new WaitForSeconds(0.3f);

                // Only the horizontal direction counts. Angle gives an unsigned 0 to 180 degrees,
                // and the sign of the cross product's y picks the side. Example: for (-1,0,0),
                // Angle is 90 and Cross(forward, v).y is -1, so the yaw is -90. A zero vector
                // gives a yaw of 0.
                vecToEnemy.y = 0f;
                float rot = Vector3.Angle(Vector3.forward, vecToEnemy);
                Vector3 c = Vector3.Cross(Vector3.forward, vecToEnemy);
                Vector3 vRot = Vector3.zero;
                vRot.y = rot * (c.y < 0 ? -1 : 1);
                PlayerBPU.ChaseCharaBody.gameObject.transform.eulerAngles = vRot;

                //敵を探す
                IBattlePlayerUnit bpu = m_battlePlayerUnitRoot.BattlePlayerUnits.First(x => x.TeamMember.EntryNumber == 1);

                // Adding 180 turns the unit with entry number 1 the opposite way, so the two face
                // each other; for example, -90 becomes 90.
                vRot.y += 180f;
                bpu.ChaseCharaBody.gameObject.transform.eulerAngles = vRot;

                //ダウン前HP表示
                TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 2);

                // The wipe is removed only after the positions and facings are set, so the player
                // never sees the jump.
                WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.ALL);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);

                //ダイアログ終了
                yield return CoProcDialogFinish();
            }

            /// <summary>
            /// フェーズ内処理
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator ProcPhase()
            {
                // Nothing happens in this phase; the single yield lets the step finish after one
                // frame.
                yield return null;
            }
        }

        /// <summary>
        /// 鬼の攻撃
        /// </summary>
        private class RuleOniAttack : ATutorialStep
        {
            /// <summary>
            /// 敵プレイヤーユニット
            /// </summary>
            private IBattlePlayerUnit enemyBPU;

            /// <summary>
            /// チュートリアルフェーズ
            /// </summary>
            public override TutorialPhase Phase
            {
                get { return TutorialPhase.ExplainRule_Attack; }
            }

            /// <summary>
            /// フェーズ内スタート
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator PhaseStart()
            {
                // The target is the unit with entry number 1. First throws if no such unit exists.
                enemyBPU = m_battlePlayerUnitRoot.BattlePlayerUnits.First(x => x.TeamMember.EntryNumber == 1);
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.EnemySpawnPoint[0].position;

                //カメラが追従するBodyが決まるまで待つ
                yield return null;

                //プレイヤーの方向を見る
                m_camera.Look(enemyBPU.Rigidbody.transform.position - PlayerBPU.Rigidbody.position);

                yield return new WaitForSeconds(0.3f);

                //ダウン前HP表示
                TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 2);

                //アクション処理開始
                yield return StartProc();

                //ダイアログ終了
                yield return CoProcDialogFinish();

                // Hides the square info mark once the dialog has finished.
                TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_OUT);
            }

            /// <summary>
            /// フェーズ内処理
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator ProcPhase()
            {
                //キャラクターのAI起動
                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    // Only the CPU whose player unit has the target's entry number is switched on;
                    // every other CPU keeps its current state.
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == enemyBPU.EntryNumber)
                    {
                        cpu.CpuAgentBrain.IsEnable = true;
                    }
                }

                PlayerBPU.Player.ShowArrow(enemyBPU.Rigidbody.transform, PlayerCharaEffects.ArrowDisplayType.ENEMY);

                //プレイヤーがダウンするまでループ
                yield return CoWaitFinishStep(true, () => enemyBPU.TeamMember.IsDown);

                // The goal display is hidden as soon as the wait ends, before the result is
                // checked.
                TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.HIDE);

                // The target's CPU is switched off again, so it stops acting however the wait
                // ended.
                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == enemyBPU.EntryNumber)
                    {
                        cpu.CpuAgentBrain.IsEnable = false;
                    }
                }

                // IsDown is tested again here. Only a downed target gets the knockout sound, the
                // gekiha display, the timer pause, the arrow removal and the 2.5 second hold.
                if (enemyBPU.TeamMember.IsDown == true)
                {
                    UJKAudio.PlaySfx("SFX_BTL_OUT1");

                    // The player record for the target's entry number supplies the name shown in
                    // the gekiha display.
                    IBattlePlayerForUI bPLF = gameMainDataStores.BattlePlayerForUIDataStore.BattlePlayerForUI(enemyBPU.EntryNumber);
                    //ゲキハ
                    TutoData.EventHub.TutorialUIEventHub.OnGekihaOwn.Invoke(enemyBPU.EntryNumber, bPLF.PlayerName, 1);

                    //ダウン前HP表示
                    TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 1);

                    TutoData.Timer.PauseTimer();

                    PlayerBPU.Player.DisableArrow();

                    yield return new WaitForSeconds(2.5f);
                }
                else
                {
                    //ダウン前HP表示
                    TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 1);
                }

                // The target is parked at UnuseCharaPosition in either case, so it is out of play
                // for the next step.
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.UnuseCharaPosition.position;

                // A downed target is restored here so that the later steps using it start from a
                // standing state.
                if (enemyBPU.TeamMember.IsDown)
                {
                    // ダウンを強制復帰して、リスポーンポイントに移動
                    enemyBPU.TeamMember.ResetDown();
                }

            }
        }

        /// <summary>
        /// スキル説明
        /// </summary>
        private class RuleOniUseSkill : ATutorialStep
        {
            /// <summary>
            /// 敵プレイヤーユニット
            /// </summary>
            private IBattlePlayerUnit enemyBPU;

            /// <summary>
            /// スキルを使用したかどうか
            /// </summary>
            private bool useSkill = false;

            /// <summary>
            /// チュートリアルフェーズ
            /// </summary>
            public override TutorialPhase Phase
            {
                // Both the section lookup and StepInit use this phase.
                get { return TutorialPhase.ExplainRule_Skill1; }
            }

            /// <summary>
            /// フェーズ内スタート
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator PhaseStart()
            {
                UJKAudio.PlaySfx("SFX_BTL_TUTORIAL3");
                WipeManager.Instance.WipeIn(WipeType.Settei, WipeManager.ScreenFlag.MAIN, false);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.MAIN);

                // The same teleport as the introduction, again hidden by the wipe; this time the
                // wait covers only the main screen.
                PlayerBPU.Rigidbody.position = TutoData.TutorialStageMng.ForceMovePoint[4].position;

                //カメラが追従するBodyが決まるまで待つ
                yield return null;

                // This step and the free attack both target the unit with entry number 3, not 1.
                enemyBPU = m_battlePlayerUnitRoot.BattlePlayerUnits.First(x => x.TeamMember.EntryNumber == 3);
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.EnemySpawnPoint[0].position;

                // FirstOrDefault yields null when no section matches this phase, and that null is
                // passed to StepInit unchanged.
                m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
                //チュートリアル初期化処理
                yield return StepInit(m_sectionData, Phase, true);

                yield return null;

                //プレイヤーの方向を見る
                Vector3 vecToEnemy = enemyBPU.Rigidbody.transform.position - PlayerBPU.Rigidbody.position;
                // The camera is aimed after StepInit, using the target's current transform
                // position.
                m_camera.Look(vecToEnemy);

                yield return new WaitForSeconds(0.3f);

                // The same yaw calculation as the introduction, turning the player toward the
                // target and the target toward the player.
                vecToEnemy.y = 0f;
                float rot = Vector3.Angle(Vector3.forward, vecToEnemy);
                Vector3 c = Vector3.Cross(Vector3.forward, vecToEnemy);
                Vector3 vRot = Vector3.zero;
                vRot.y = rot * (c.y < 0 ? -1 : 1);
                PlayerBPU.ChaseCharaBody.gameObject.transform.eulerAngles = vRot;

                vRot.y += 180f;
                enemyBPU.ChaseCharaBody.gameObject.transform.eulerAngles = vRot;


                WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.ALL);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.ALL);

                // InfoUseSkill is subscribed only while this dialog runs and removed once the
                // dialog reports it is finished, so later dialogs do not show its mark.
                TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent += InfoUseSkill;

                //ダイアログ終了まで
                yield return new WaitUntil(() => TutoData.TutorialUI.InfoDialog.IsFinish == true);

                TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent -= InfoUseSkill;

                ProcFinishDialog();
            }

            /// <summary>
            /// フェーズ内処理
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator ProcPhase()
            {
                // Hides the square mark that InfoUseSkill showed on dialog page 1.
                TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_OUT);

                // onPlaySkill sets useSkill when any skill is played; it is removed again right
                // after the wait.
                gameMainDataStores.SkillDataStore.OnPlaySkill += onPlaySkill;

                //キャラクターのAI停止
                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    // The target's CPU is switched off, so the target stands still while the
                    // player practises the skill.
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == enemyBPU.EntryNumber)
                    {
                        cpu.CpuAgentBrain.IsEnable = false;
                    }
                }

                //スキルを使ってプレイヤーがダウンするまでループ
                yield return CoWaitFinishStep(true,
                    () => {
                        // Until a skill is played, each check speeds up the skill gauge and ticks
                        // it, so the player soon has a skill ready.
                        if (!useSkill)
                        {
                            gameMainDataStores.SkillDataStore.ServerDebugSkillGaugeSpeedUp();
                            gameMainDataStores.SkillDataStore.OnServerFixedUpdate();
                        }
                        // If the target is downed before any skill is used, it is respawned and
                        // returned to the spawn point, so that down does not end the step.
                        if (enemyBPU.TeamMember.IsDown && !useSkill)
                        {
                            gameMainDataStores.RespawnStore.ServerOnRespawn?.Invoke(enemyBPU.EntryNumber);
                            enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.EnemySpawnPoint[0].position;
                        }

                        //リスポーン時にプレイヤのモデル情報が表示されていなくて、
                        //矢印が出ているとおかしいので、ここでケア
                        if (enemyBPU.Player.ActiveModel != null &&
                            enemyBPU.Player.ActiveModel.activeSelf == false)
                        {
                            enemyBPU.Player.ActiveModel?.SetActive(true);
                        }

                        // While the target's physics is invalid, its model is hidden. This check
                        // comes after the show above, so in that state hiding wins within the same
                        // check.
                        if(enemyBPU.Result.IsPhysicsInvalid == true)
                        {
                            enemyBPU.Player.ActiveModel?.SetActive(false);
                        }
                        // The wait ends only once a skill has been played and the target is down.
                        // useSkill records any played skill, not which hit landed.
                        return enemyBPU.TeamMember.IsDown && useSkill;
                     }
                );

                gameMainDataStores.SkillDataStore.OnPlaySkill -= onPlaySkill;

                TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.HIDE);

                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == enemyBPU.EntryNumber)
                    {
                        cpu.CpuAgentBrain.IsEnable = false;
                    }
                }

                //ダウンしたらゲキハ表示
                if (enemyBPU.TeamMember.IsDown == true)
                {
                    // The downed branch shows the gekiha display and holds for 2.5 seconds; the
                    // other branch holds for 1 second. Both raise OnDownPlayer and pause the
                    // timer.
                    UJKAudio.PlaySfx("SFX_BTL_OUT1");

                    IBattlePlayerForUI bPLF = gameMainDataStores.BattlePlayerForUIDataStore.BattlePlayerForUI(enemyBPU.EntryNumber);
                    //ゲキハ
                    TutoData.EventHub.TutorialUIEventHub.OnGekihaOwn.Invoke(enemyBPU.EntryNumber, bPLF.PlayerName, 0);

                    TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 0);

                    TutoData.Timer.PauseTimer();

                    yield return new WaitForSeconds(2.5f);
                }
                else
                {
                    TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 0);

                    TutoData.Timer.PauseTimer();
                    yield return new WaitForSeconds(1.0f);
                }

                // As in the attack step, the target is parked and any down state is cleared.
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.UnuseCharaPosition.position;

                if (enemyBPU.TeamMember.IsDown)
                {
                    // ダウンを強制復帰して、リスポーンポイントに移動
                    enemyBPU.TeamMember.ResetDown();
                }
            }

            /// <summary>
            /// Both parameters are ignored, so any skill played while subscribed counts.
            /// </summary>
            protected void onPlaySkill(int i, int j)
            {
                useSkill = true;
            }

            private void InfoUseSkill(int page)
            {
                // Only page 1 shows the square mark, at a fixed position and size; every other
                // page leaves it as it is.
                if (page == 1)
                {
                    TutoData.TutorialUI.InfoMark.SetSquareTrans(new Vector3(-595.0f, -357.5f, 0), 390, 98);
                    TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_IN);
                }
            }
        }

        /// <summary>
        /// スキルチェンジ説明
        /// </summary>
        private class RuleOniChangeSkill : ATutorialStep
        {
            /// <summary>
            /// スキルを選択したかどうか
            /// </summary>
            private bool isChangeSkill = false;
            /// <summary>
            /// チュートリアルフェーズ
            /// </summary>
            public override TutorialPhase Phase
            {
                // For this phase no PhaseStart is overridden here, so the step goes straight to
                // ProcPhase.
                get { return TutorialPhase.ExplainRule_Skill2; }
            }

            /// <summary>
            /// フェーズ内処理
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator ProcPhase()
            {
                //スキルボタン選択
                TutorialInputUI uiInput = TutoData.EventHub.PlayerInputUI;
                // ChangeSkill runs on each skill-change press and is removed once the wait ends.
                uiInput.OnSkillChangeButtonPressed += ChangeSkill;

                //プレイヤーがスキルを選択するまでループ
                yield return CoWaitFinishStep(true,
                    () => isChangeSkill);

                uiInput.OnSkillChangeButtonPressed -= ChangeSkill;

                yield return null;
                // One frame after the change, OnChangeEnableRole is raised for the player with the
                // fixed flags false and true.
                gameMainDataStores.SkillDataStore.OnChangeEnableRole?.Invoke(playerEntryNo, false, true);

                // The square mark is placed at a fixed position and size while the player is asked
                // to use the new skill.
                TutoData.TutorialUI.InfoMark.SetSquareTrans(new Vector3(-600.0f, -405.0f, 0), 390, 98);
                TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_IN);

                gameMainDataStores.SkillDataStore.OnPlaySkill += onPlaySkill;

                // The condition never returns true. Each check only speeds up and ticks the gauge,
                // so ending this wait is left to FinishStep, which onPlaySkill calls.
                yield return CoWaitFinishStep(true,
                    () => {
                        gameMainDataStores.SkillDataStore.ServerDebugSkillGaugeSpeedUp();
                        gameMainDataStores.SkillDataStore.OnServerFixedUpdate();
                        return false;
                     }
                );

                gameMainDataStores.SkillDataStore.OnPlaySkill -= onPlaySkill;

                TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.HIDE);
                TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_OUT);

                // Holds for two seconds after the goal and mark are hidden, before the step ends.
                yield return new WaitForSeconds(2.0f);
            }

            protected void onPlaySkill(int i, int j)
            {
                FinishStep();
            }

            void ChangeSkill(GameConstants.Skill skill)
            {
                // The flag is true only when the last press selected SKILL2; a later press of
                // another skill sets it back to false.
                isChangeSkill = skill == GameConstants.Skill.SKILL2 ? true : false;
            }
        }


        /// <summary>
        /// 共通アクション説明
        /// </summary>
        private class RuleOniFreeAttack : ATutorialStep
        {
            /// <summary>
            /// 敵プレイヤーユニット
            /// </summary>
            private IBattlePlayerUnit enemyBPU;

            /// <summary>
            /// チュートリアルフェーズ
            /// </summary>
            public override TutorialPhase Phase
            {
                get { return TutorialPhase.ExplainRule_FreeAttack; }
            }

            /// <summary>
            /// フェーズ内スタート
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator PhaseStart()
            {
                // The target is again the unit with entry number 3, placed at the first enemy
                // spawn point.
                enemyBPU = m_battlePlayerUnitRoot.BattlePlayerUnits.First(x => x.TeamMember.EntryNumber == 3);
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.EnemySpawnPoint[0].position;

                //カメラが追従するBodyが決まるまで待つ
                yield return null;

                //プレイヤーの方向を見る
                m_camera.Look(enemyBPU.Rigidbody.transform.position - PlayerBPU.Rigidbody.position);

                yield return new WaitForSeconds(0.3f);

                //アクション処理開始
                yield return StartProc();

                //ダイアログ終了
                yield return CoProcDialogFinish();
            }

            /// <summary>
            /// フェーズ内処理
            /// </summary>
            /// <returns></returns>
            protected override IEnumerator ProcPhase()
            {
                //キャラクターのAI起動
                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    // This loop uses the literal entry number 3, which matches the target chosen
                    // in PhaseStart; the loop that switches the CPU off uses enemyBPU.EntryNumber
                    // instead.
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == 3)
                    {
                        cpu.CpuAgentBrain.IsEnable = true;
                    }
                }

                PlayerBPU.Player.ShowArrow(enemyBPU.Rigidbody.transform, PlayerCharaEffects.ArrowDisplayType.ENEMY);

                //プレイヤーがダウンするまでループ
                yield return CoWaitFinishStep(true,
                    () => {
                        // Each check speeds up and ticks the skill gauge so skills stay available,
                        // and the wait ends when the target is down.
                        gameMainDataStores.SkillDataStore.ServerDebugSkillGaugeSpeedUp();
                        gameMainDataStores.SkillDataStore.OnServerFixedUpdate();
                        return enemyBPU.TeamMember.IsDown;
                    }
                );

                TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.HIDE);

                foreach (ICpuNavMeshAgent cpu in cpuManager.CpuAgents)
                {
                    if (cpu.CpuAgentBrain.PlayerUnit.TeamMember.EntryNumber == enemyBPU.EntryNumber)
                    {
                        cpu.CpuAgentBrain.IsEnable = false;
                    }
                }

                // A downed target gets the sound and the gekiha display and a 4 second hold. This
                // step does not pause the timer.
                if (enemyBPU.TeamMember.IsDown == true)
                {
                    UJKAudio.PlaySfx("SFX_BTL_OUT1");

                    IBattlePlayerForUI bPLF = gameMainDataStores.BattlePlayerForUIDataStore.BattlePlayerForUI(enemyBPU.EntryNumber);
                    //ゲキハ
                    TutoData.EventHub.TutorialUIEventHub.OnGekihaOwn.Invoke(enemyBPU.EntryNumber, bPLF.PlayerName, 0);

                    yield return new WaitForSeconds(4.0f);
                }

                // OnDownPlayer is raised in both cases, after the gekiha display when there is
                // one.
                TutoData.EventHub.TutorialUIEventHub.OnDownPlayer?.Invoke(3, playerEntryNo, 0);

                // The target is parked and, if it is down, restored, as at the end of the other
                // attack steps.
                enemyBPU.Rigidbody.position = TutoData.TutorialStageMng.UnuseCharaPosition.position;

                if (enemyBPU.TeamMember.IsDown)
                {
                    // ダウンを強制復帰して、リスポーンポイントに移動
                    enemyBPU.TeamMember.ResetDown();
                }
            }
        }
    }

    /// <summary>
    /// 鬼アクション説明終了
    /// </summary>
    internal class RuleOniOut : ATutorialStep
    {
        /// <summary>
        /// チュートリアルフェーズ
        /// </summary>
        public override TutorialPhase Phase
        {
            // This step is declared outside TutorialOniAction, yet InitSteps adds it as the last
            // step.
            get { return TutorialPhase.ExplainRule_OniOut; }
        }

        /// <summary>
        /// フェーズ内スタート
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator PhaseStart()
        {
            //アクション処理開始
            yield return StartProc();

            // After StartProc, a square mark is shown at a fixed position and size while the
            // closing dialog runs. It is hidden after the dialog finishes.
            TutoData.TutorialUI.InfoMark.SetSquareTrans(new Vector3(0.0f, 318.0f, 0), 280, 190);
            TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_IN);

            //ダイアログ終了
            yield return CoProcDialogFinish();

            TutoData.TutorialUI.InfoMark.Display(TutorialInfoMark.MarkShape.SHAPE_SQUARE, TutorialInfoMark.Animation.ANIME_OUT);
        }

        /// <summary>
        /// フェーズ内処理
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator ProcPhase()
        {
            // Nothing happens in this phase; the single yield lets the step finish after one
            // frame.
            yield return null;
        }
    }
}
