/*
 * Base for one tutorial step. ExecPhase runs Init, PhaseStart, PhaseStartFinish, the subclass's
 * ProcPhase and PhaseEnd in that order. PhaseStart finds the SectionData for Phase, applies it
 * through StepInit and waits for the dialog, after which the goal is shown and skills are enabled.
 * Subclasses end the step by setting IsStepFinish through FinishStep, OnCheckPoint or the
 * predicate passed to CoWaitFinishStep; that wait also stops when the tutorial timer finishes.
 * PhaseEnd raises OnEndPhase, waits for the goal panel, and then StepFinish pauses the timer and
 * requests nextPhase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
// using ChaseGame.TutoData;
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public abstract class ATutorialStep
    {
        #region variable

        /// <summary>
        /// Used for PlayerBPU, the warp and skill enabling. SetEnableInput reads
        /// BattlePlayerUnits[0] directly instead.
        /// </summary>
        protected int playerEntryNo = 0;
        protected System.TutorialDataSet m_tutorialDataSet;
        protected TutorialCommonEvent m_commonEvent;
        protected TutorialUIEvent m_uiEvent;

        /// <summary>
        /// Reset at the start of StepInit and CoWaitFinishStep, and set by FinishStep, OnCheckPoint
        /// or the finish predicate.
        /// </summary>
        protected bool IsStepFinish = false;

        protected CameraHVBase m_camera;
        /// <summary>
        /// Set in StartProc from the data set and read afterwards by PhaseStartFinish,
        /// DisplayControl, ProcFinishDialog and StepFinish. The data set must therefore contain an
        /// entry for this step's Phase.
        /// </summary>
        protected System.SectionData m_sectionData;
        protected BattlePlayerUnitRoot m_battlePlayerUnitRoot;
        protected CpuManager cpuManager;
        protected IGameMainDataStores gameMainDataStores;
        protected TutorialStage m_stage;

        #region abstract

        public abstract TutorialPhase Phase
        {
            get;
        }
        protected abstract IEnumerator ProcPhase();

        #endregion

        #region virtual
        /// <summary>
        /// An override must still set m_sectionData, because PhaseStartFinish reads it right after
        /// this coroutine ends.
        /// </summary>
        protected virtual IEnumerator PhaseStart()
        {
            yield return StartProc();
            yield return CoProcDialogFinish();
        }

        protected virtual IEnumerator PhaseEnd()
        {
            // Raised before the wait below, so listeners hear of the end while the goal panel is
            // still animating out.
            TutoData.EventHub.TutorialCommonEventHub.OnEndPhase?.Invoke(Phase);

            //情報枠の表示がFinishまで進むのを待つ
            yield return new WaitWhile(() =>
            {
                // The step does not finish, and nextPhase is not requested, until the goal panel
                // stops running.
                return TutoData.TutorialUI.InfoGoal.IsRunning;
            });

            StepFinish();
            yield return null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Null when no BattlePlayerUnitRoot was found. Unity's bool conversion also treats a
        /// destroyed root as missing.
        /// </summary>
        protected IBattlePlayerUnit PlayerBPU
        {
            get
            {
                if (m_battlePlayerUnitRoot)
                {
                    return m_battlePlayerUnitRoot.BattlePlayerUnit(playerEntryNo);
                }
                return null;
            }
        }


        /// <summary>
        /// プロセスを実行する
        /// </summary>
        /// <returns></returns>
        public IEnumerator ExecPhase()
        {
            // Init has to come first because every scene reference and hub used by the later
            // stages is filled there.
            Init();
            yield return PhaseStart();
            // Runs after the dialog, so controls locked during the introduction are released only
            // when the step's own play starts.
            PhaseStartFinish();
            yield return ProcPhase();
            yield return PhaseEnd();
        }

        /// <summary>
        /// Looks the scene objects up again on every ExecPhase. Any object missing from the scene
        /// leaves its field null; SetEnableCamera is the only user that checks for that.
        /// </summary>
        private void Init()
        {
            m_tutorialDataSet = TutoData.DataSet;
            m_camera = UnityEngine.Object.FindObjectOfType<CameraHVBase>();
            m_battlePlayerUnitRoot = UnityEngine.Object.FindObjectOfType<BattlePlayerUnitRoot>();
            m_stage = UnityEngine.Object.FindObjectOfType<TutorialStage>();
            cpuManager = UnityEngine.Object.FindObjectOfType<CpuManager>();
            m_commonEvent = TutoData.EventHub.TutorialCommonEventHub;
            m_uiEvent = TutoData.EventHub.TutorialUIEventHub;
            gameMainDataStores = TutoData.EventHub.GameMainDataStores;
        }

        /// <summary>
        /// プロセス開始処理完了
        /// </summary>
        private void PhaseStartFinish()
        {
            // Relies on the enum order. A value other than Unuse but no greater than DuringStep is
            // locked by StepInit and unlocked here; a value above DuringStep stays locked for the
            // whole step.
            if (m_sectionData.cameraUnontrolable <= UncontrolableType.DuringStep)
                SetEnableCamera(true);
            if (m_sectionData.characterUnontrolable <= UncontrolableType.DuringStep)
                SetEnableInput(true);
            if (m_sectionData.uiInputUnontrolable <= UncontrolableType.DuringStep)
                SetEnableUIInput(true);

            TutoData.EventHub.TutorialCommonEventHub.OnStartPhase?.Invoke(Phase);
        }

        /// <summary>
        /// チュートリアルのセクション開始
        /// パターンに共通の初期処理待ち
        /// </summary>
        /// <returns></returns>
        protected IEnumerator StartProc()
        {
            // Takes the first entry whose phase equals Phase, so later duplicates are ignored; the
            // result is null if none match.
            m_sectionData = m_tutorialDataSet.section.FirstOrDefault(x => x.phase == Phase);
            yield return StepInit(m_sectionData, Phase);
        }

        /// <summary>
        /// プロセスの途中で使用する初期処理
        /// </summary>
        /// <param name="sectionData"></param>
        protected IEnumerator StepInit(System.SectionData sectionData, TutorialPhase section = TutorialPhase.Introduction_In, bool cpuManage = true)
        {
            // Also usable mid-step with a different entry. The UI change and the control hints
            // still use Phase and m_sectionData rather than the sectionData argument.
            IsStepFinish = false;

            //指定秒の待機
            if (sectionData.startDelay > 0)
                yield return new WaitForSeconds(sectionData.startDelay);

            // Each control is enabled only when its setting is Unuse, so every other setting locks
            // it during the introduction.
            SetEnableCamera(sectionData.cameraUnontrolable == UncontrolableType.Unuse);
            SetEnableInput(sectionData.characterUnontrolable == UncontrolableType.Unuse);
            SetEnableUIInput(sectionData.uiInputUnontrolable == UncontrolableType.Unuse);

            // Waits one frame before the role, stage and UI changes.
            yield return null;

            //ヒットアンドアウェイ以外のとき
            if((int)sectionData.phase < (int)TutorialPhase.HitAndAway_LookAround　|| (int)TutorialPhase.HitAndAway_Ready < (int)sectionData.phase)
            {
                //ハンターだったら、逃走者に変更する
                if (PlayerBPU.TeamMember.Role == GameConstants.Role.Oni)
                {
                    // The role is swapped first, then the HUD is told with index 3.
                    RoleChangeNoEffect();

                    //HUD表示を変更
                    TutoData.EventHub.TutorialUIEventHub.OnChangeRole?.Invoke(GameConstants.Role.Hito, 3);
                }
            }
            //ヒットアンドアウェイ
            else
            {
                if ((int)TutorialPhase.HitAndAway_LookAround <= (int)sectionData.phase && (int)sectionData.phase <= (int)TutorialPhase.HitAndAway_Ready)
                {
                    if (PlayerBPU.TeamMember.Role == GameConstants.Role.Hito)
                    {
                        RoleChangeNoEffect();

                        // Example: phases after HitAndAway_Attack send index 1, while
                        // HitAndAway_LookAround up to Attack send 2.
                        int changeIndex = (int)sectionData.phase > (int)TutorialPhase.HitAndAway_Attack ? 1 : 2;
                        //HUD表示を変更
                        TutoData.EventHub.TutorialUIEventHub.OnChangeRole?.Invoke(GameConstants.Role.Oni, changeIndex);
                    }
                }
            }

            //ゲームUIを変更
            TutoData.EventHub.TutorialUIEventHub.ChangeGameUIEvent?.Invoke(Phase);

            //チェックポイント説明より後ならスコアを設定
            if ((int)sectionData.phase > (int)TutorialPhase.ExplainRule_HitoCheckPoint)
            {
                // Applied to every phase after ExplainRule_HitoCheckPoint in enum order.
                gameMainDataStores.MasterKeyStore.ServerDebugScore(1000, 0);
            }

            //CPU AIを無効にする
            foreach (var item in cpuManager.CpuAgents)
            {
                // Every CPU brain is switched off at each step start, so a step that needs CPU
                // movement must switch brains back on itself.
                item.CpuAgentBrain.IsEnable = false;
            }

            //プレイヤーを停止
            TutoData.EventHub.TutorialCommonEventHub.OnReachDistination?.Invoke(Phase, 0);

            //ステージを変える

            TutoData.TutorialStageMng.ChangeTutorialStage(sectionData.stageForm);

            //指定があればプレイヤーを指定位置へワープさせる
            if (sectionData.forceTeleportPointIndex >= 0 && sectionData.forceTeleportPointIndex < TutoData.TutorialStageMng.ForceMovePoint.Length && TutoData.Timer.IsFinish)
            {
                // Skipped for -1 or any index outside ForceMovePoint, and also while the timer is
                // still running. The 0.1 s wait follows the warp.
                m_battlePlayerUnitRoot.WarpToMatchMakePosition(playerEntryNo, TutoData.TutorialStageMng.ForceMovePoint[sectionData.forceTeleportPointIndex]);
                yield return new WaitForSeconds(0.1f);
            }


            //制限時間開始
            if (sectionData.limitTime > 0.0f)
                TutoData.Timer.StartTimer(sectionData.limitTime);

            //チャプタータイトル表示
            if (sectionData.chapterStart != TutorialInfoTitle.Animationtype.non)
            {
                // Skipped when chapterStart is non.
                TutoData.TutorialUI.InfoTitle.Display(sectionData.chapterStart);
            }

            //セリフ表示
            if (sectionData.textName != string.Empty)
            {
                // An empty textName shows no dialog, and CoProcDialogFinish then depends on
                // InfoDialog.IsFinish already being true.
                TutoData.TutorialUI.InfoDialog.SetText(sectionData.textName, TutorialInfoGoal.TargetMark.None);
            }

            // Example with five checkpoints: any unchecked checkpoint at index 0 to 2 is moved 10
            // units along x from UnuseCharaPosition, while the last two stay in place.
            if (sectionData.phase == TutorialPhase.ExplainRule_HitoCheckPoint)
            {
                Vector3 unuseCharacterPos = TutoData.TutorialStageMng.UnuseCharaPosition.position;
                unuseCharacterPos.x += 10;
                int checkPointIndex = 0;
                foreach (var item in TutoData.TutorialStageMng.CheckPointList)
                {
                    if(!item.Checked && checkPointIndex < TutoData.TutorialStageMng.CheckPointList.Count - 2)
                    {
                        item.transform.position = unuseCharacterPos;
                    }
                    checkPointIndex++;
                }
            }

            //操作説明を無効位置に移動

            TutoData.TutorialUI.InfoLeftDevice.PlayBaseAnimation(TutorialInfoLeftDevice.InfoRightAnimation.info_change_btn);
            // Both panels play info_change_btn before DisplayControl decides what they show.
            TutoData.TutorialUI.InfoRightDevice.PlayBaseAnimation(TutorialInfoRightDevice.InfoRightAnimation.info_change_btn);

            //操作説明を表示
            DisplayControl(m_sectionData);
        }

        /// <summary>
        /// ダイアログが終わるのを待つ
        /// </summary>
        protected IEnumerator CoProcDialogFinish()
        {
            // Polled every frame; the goal, skill enabling and input release all wait on it.
            yield return new WaitUntil(() =>
            {
                return TutoData.TutorialUI.InfoDialog.IsFinish;
            });

            (gameMainDataStores.RuleJudgements.DashGauge as TutorialDashGaugeJudgement).SetIsRecovery(Phase >= TutorialPhase.ExplainRule_Dash);

            // Dash gauge recovery is on only for phases from ExplainRule_Dash onward. StepFinish
            // turns it off again.
            ProcFinishDialog();
        }

        /// <summary>
        /// ダイアログ終了時の処理
        /// </summary>
        protected void ProcFinishDialog()
        {
            // The goal appears only after the dialog, and FinishInitializeStep is raised after
            // that.
            DisplayGoal(m_sectionData);

            TutoData.EventHub.TutorialUIEventHub.FinishInitializeStep?.Invoke(m_sectionData.phase);

            var data = gameMainDataStores.SkillDataStore;
            // Uses enum order: hunter skills are on from Skill_Desiran_Bird, chaser skills from
            // Skill_Ichijiku_Desk, and both stay on up to ExplainRule_Skill; everything else turns
            // both off.
            var isEnableHunter = m_sectionData.phase >= TutorialPhase.Skill_Desiran_Bird && m_sectionData.phase <= TutorialPhase.ExplainRule_Skill;
            var isEnableChaser = m_sectionData.phase >= TutorialPhase.Skill_Ichijiku_Desk && m_sectionData.phase <= TutorialPhase.ExplainRule_Skill;
            data.OnChangeEnableRole?.Invoke(playerEntryNo, isEnableHunter, isEnableChaser);
        }

        /// <summary>
        /// ゴールの説明を表示する
        /// </summary>
        /// <param name="sectionData"></param>
        protected void DisplayGoal(System.SectionData sectionData)
        {
            if (sectionData == null)
                return;
            // Only an empty string skips the goal; a null text is not equal to string.Empty and
            // reaches Display.
            if (sectionData.currentGoalText == string.Empty)
                return;

            TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.ANIME_IN, sectionData.currentGoalText, sectionData.mark);
        }

        /// <summary>
        /// 操作説明を表示する
        /// </summary>
        /// <param name="sectionData"></param>
        protected void DisplayControl(System.SectionData sectionData)
        {
            // With no section data, both panels go back to the change position and all of their
            // parts are set to toumei.
            if (sectionData == null)
            {
                //表示されていたら移動させる
                TutoData.TutorialUI.InfoLeftDevice.PlayBaseAnimation(TutorialInfoLeftDevice.InfoRightAnimation.info_change_btn);
                TutoData.TutorialUI.InfoRightDevice.PlayBaseAnimation(TutorialInfoRightDevice.InfoRightAnimation.info_change_btn);

                //表示されていなかったら無効位置に移動させる

                TutoData.TutorialUI.InfoLeftDevice.PlayPartsAnimation(TutorialInfoLeftDevice.Target.All, TutorialInfoLeftDevice.BasicAnimation.toumei, TutorialInfoLeftDevice.BasicAnimation.non);
                TutoData.TutorialUI.InfoRightDevice.PlayPartsAnimation(TutorialInfoRightDevice.Target.All, TutorialInfoRightDevice.BasicAnimation.toumei, TutorialInfoRightDevice.BasicAnimation.non, TutorialInfoRightDevice.ActionButtonAnimation.non);

                return;
            }

            // When neither device is named, displayInfoDevice chooses between moving the panels to
            // the change position and hiding them.
            if (sectionData.infoLeftDevice == TutorialInfoLeftDevice.Target.Non && sectionData.infoRightDevice == TutorialInfoRightDevice.Target.Non)
            {
                if (sectionData.displayInfoDevice)
                {
                    //操作説明が非表示だったら
                    TutoData.TutorialUI.InfoLeftDevice.PlayBaseAnimation(TutorialInfoLeftDevice.InfoRightAnimation.info_change_btn);
                    TutoData.TutorialUI.InfoRightDevice.PlayBaseAnimation(TutorialInfoRightDevice.InfoRightAnimation.info_change_btn);
                }
                else
                {
                    //表示の指定がfalse = 非表示で無効位置に移動させる
                    TutoData.TutorialUI.InfoLeftDevice.HideInfo();
                    TutoData.TutorialUI.InfoRightDevice.HideInfo();
                }
            }
            else
            {
                // If either device is named, both panels are shown and centred. A Dash target also
                // enlarges the left device until StepFinish resets it.
                TutoData.TutorialUI.InfoLeftDevice.DisplayInfo();
                TutoData.TutorialUI.InfoRightDevice.DisplayInfo();
                //最終目標の表示位置へ移動
                TutoData.TutorialUI.InfoLeftDevice.PlayBaseAnimation(TutorialInfoLeftDevice.InfoRightAnimation.info_changte_center);
                TutoData.TutorialUI.InfoRightDevice.PlayBaseAnimation(TutorialInfoRightDevice.InfoRightAnimation.info_changte_center);

                if (sectionData.infoLeftDevice == TutorialInfoLeftDevice.Target.Dash)
                {
                    TutoData.TutorialUI.InfoLeftDevice.SetAnimationBigLeftDevice(true);
                }
            }

            //左部品
            if (sectionData.infoLeftDevice != TutorialInfoLeftDevice.Target.Non)
            {
                //指定された部品を表示させる
                TutoData.TutorialUI.InfoLeftDevice.PlayPartsAnimation(sectionData.infoLeftDevice, TutorialInfoLeftDevice.BasicAnimation.on, TutorialInfoLeftDevice.BasicAnimation.toumei);
            }
            else
            {
                //全部品を透明にする
                TutoData.TutorialUI.InfoLeftDevice.PlayPartsAnimation(TutorialInfoLeftDevice.Target.All, TutorialInfoLeftDevice.BasicAnimation.toumei, TutorialInfoLeftDevice.BasicAnimation.non);
            }

            //右部品
            if (sectionData.infoRightDevice == TutorialInfoRightDevice.Target.AttackButton)
            {
                //指定されたボタンを表示させる
                TutoData.TutorialUI.InfoRightDevice.PlayPartsAnimation(sectionData.infoRightDevice, TutorialInfoRightDevice.BasicAnimation.on, TutorialInfoRightDevice.BasicAnimation.toumei, TutorialInfoRightDevice.ActionButtonAnimation.on_atk);
            }
            else if (sectionData.infoRightDevice != TutorialInfoRightDevice.Target.Non)
            {
                //指定された部品を表示させる
                TutoData.TutorialUI.InfoRightDevice.PlayPartsAnimation(sectionData.infoRightDevice, TutorialInfoRightDevice.BasicAnimation.on, TutorialInfoRightDevice.BasicAnimation.toumei, TutorialInfoRightDevice.ActionButtonAnimation.non);
            }
            else
            {
                //全部品を透明にする
                TutoData.TutorialUI.InfoRightDevice.PlayPartsAnimation(TutorialInfoRightDevice.Target.All, TutorialInfoRightDevice.BasicAnimation.toumei, TutorialInfoRightDevice.BasicAnimation.non, TutorialInfoRightDevice.ActionButtonAnimation.non);
            }
        }

        /// <summary>
        /// ステップ終了時処理
        /// </summary>
        protected void StepFinish()
        {
            //時間経過は停止
            TutoData.Timer.PauseTimer();
            // Undoes the enlargement that DisplayControl applies for a Dash target.
            TutoData.TutorialUI.InfoLeftDevice.SetAnimationBigLeftDevice(false);

            // Hides the goal panel with no text or mark.
            TutoData.TutorialUI.InfoGoal.Display(TutorialInfoGoal.Animation.HIDE, null, TutorialInfoGoal.TargetMark.None);

            // Clears the player's arrow and stops dash recovery before the next phase is
            // requested.
            PlayerBPU.Player.DisableArrow();
            (gameMainDataStores.RuleJudgements.DashGauge as TutorialDashGaugeJudgement).SetIsRecovery(false);

            // Requests the next phase from the section data, so the order of steps is set by the
            // data set rather than by the class.
            TutoData.EventHub.TutorialCommonEventHub.OnChangePhase?.Invoke(m_sectionData.nextPhase);
        }

        /// <summary>
        /// ステップの終了条件を待つ
        /// </summary>
        /// <returns></returns>
        protected IEnumerator CoWaitFinishStep(bool displayGood = true, Func<bool> judgeFinish = null)
        {
            // The loop checks once per frame until the tutorial timer finishes. A timeout leaves
            // without showing Good; IsStepFinish stays false unless it was set in that same check.
            IsStepFinish = false;

            while (TutoData.Timer.IsFinish == false)
            {
                //終了条件
                if (judgeFinish != null && judgeFinish())
                {
                    // The predicate is checked before the flag, so either the predicate or a
                    // direct FinishStep or OnCheckPoint call ends the wait.
                    IsStepFinish = true;
                }

                if (IsStepFinish)
                {
                    //終了時表示OFFならGoodを表示しない
                    if (!displayGood)
                        break;

                    // Good is shown once, and the loop exits straight after.
                    TutoData.TutorialUI.InfoGood.Display(tutorialInfoGood.Animation.ANIME_IN);
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// ステップ終了条件
        /// </summary>
        protected void FinishStep()
        {
            // Picked up on the next frame by CoWaitFinishStep.
            IsStepFinish = true;
        }

        /// <summary>
        /// チェックポイントに触れた際の処理
        /// </summary>
        /// <param name="check"></param>
        protected void OnCheckPoint(ICheckPoint check)
        {
            // Only a checkpoint reporting Checked ends the step; other touches are ignored.
            if (check.Checked)
            {
                IsStepFinish = true;
            }
        }

        /// <summary>
        /// カメラ操作をする
        /// </summary>
        protected void SetEnableCamera(bool enable)
        {
            // Does nothing when no camera was found in the scene.
            if (m_camera != null)
                m_camera.IsControllableByPlayer = enable;
        }

        /// <summary>
        /// 操作する
        /// </summary>
        /// <param name="enable"></param>
        protected void SetEnableInput(bool enable)
        {
            // Uses the first player unit's input when it is a TutorialPlayerInput, and otherwise
            // falls back to the hub's PlayerInput. The second argument is true only in
            // ExplainRule_Skill1.
            var playerInput = m_battlePlayerUnitRoot.BattlePlayerUnits[0].SyncUseCase.ChaseBattleInput as TutorialPlayerInput;
            if (playerInput == null && TutoData.EventHub.PlayerInput != null)
            {
                playerInput = TutoData.EventHub.PlayerInput;
            }
            playerInput?.SetActiveInput(enable,Phase == TutorialPhase.ExplainRule_Skill1);
        }

        /// <summary>
        /// UI操作する
        /// </summary>
        /// <param name="enable"></param>
        protected void SetEnableUIInput(bool enable)
        {
            // Applied to the UI input taken from the event hub.
            TutoData.EventHub.PlayerInputUI.SetActiveInput(enable);
        }

        /// <summary>
        /// 進捗度を表示させる
        /// </summary>
        protected void PlayGoodAnimation(TutorialPhase phase, int progress)
        {
            // Only the three HumanMove_Chair phases, in enum order, show Good.
            if (phase >= TutorialPhase.HumanMove_Chair1
                && phase <= TutorialPhase.HumanMove_Chair3)
            {
                TutoData.TutorialUI.InfoGood.Display(tutorialInfoGood.Animation.ANIME_IN);
            }
        }
        protected void RoleChangeNoEffect()
        {
            var teamStore = gameMainDataStores.BattleTeamStore;
            // Swaps roles in the team store and then applies the store to the player units.
            // Callers update the HUD themselves through OnChangeRole.
            teamStore.ServerSwapRole();
            gameMainDataStores.BattlePlayerUnitRoot.ServerChangeTeamRole((BattleTeamStore)teamStore);
        }



    }
}
