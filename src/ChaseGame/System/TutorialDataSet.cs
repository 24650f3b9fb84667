/*
 * Defines the tutorial's per-phase settings as a ScriptableObject asset. ATutorialStep picks the
 * first SectionData whose phase matches its own and uses it for timing, stage form, goal text,
 * control hints, teleport and input locking.
 */
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.Tutorial;

namespace ChaseGame.System
{
    public class TutorialDataSet : ScriptableObject
    {
        public const int c_errorIndex = -1;

        public List<SectionData> section;
    }

    [global::System.Serializable]
    public class SectionData
    {
        public TutorialPhase phase;
        public TutorialPhase nextPhase;
        public TutorialStage.StageType stageForm;
        public TutorialInfoTitle.Animationtype chapterStart = TutorialInfoTitle.Animationtype.non;
        /// <summary>ステップの制限時間(秒)　-1は制限無し</summary>
        [Range(-1.0f, 60.0f)]
        public float limitTime = 20f;
        /// <summary>ステップ開始からIS準備までの時間</summary>
        [Range(-1.0f, 60.0f)]
        public float startDelay = 0f;

        [Multiline]
        public string currentGoalText;
        public TutorialInfoGoal.TargetMark mark;

        public string textName = "";
        public TutorialInfoLeftDevice.Target infoLeftDevice = TutorialInfoLeftDevice.Target.Non;
        public TutorialInfoRightDevice.Target infoRightDevice = TutorialInfoRightDevice.Target.Non;
        public bool displayInfoDevice = true;
        /// <summary>
        /// StepInit warps the player only when this index is at least 0, below
        /// ForceMovePoint.Length and the tutorial timer has finished, so -1 never warps.
        /// </summary>
        [Range(-1, 3)]
        public int forceTeleportPointIndex = 4;

        /// <summary>
        /// StepInit leaves a control enabled only for Unuse; PhaseStartFinish enables it again,
        /// once the dialog ends, for any value up to DuringStep.
        /// </summary>
        public UncontrolableType cameraUnontrolable;
        public UncontrolableType characterUnontrolable;
        public UncontrolableType uiInputUnontrolable;
    }
}
