/*
 * Holds the tutorial's shared scene objects in static properties: camera, stage manager, timer,
 * game UI, two cut-scene controllers, event hub and data set. Steps and UI read them from the type
 * instead of holding references, so the values outlive any one component instance. c_loadStage
 * names the stage bundle.
 */
using UnityEngine;

using ChaseGame.Timer;
using ChaseGame.System;

namespace ChaseGame.Tutorial
{
    public class TutoData : MonoBehaviour
    {
        /// <summary>
        /// カメラセット
        /// </summary>
        public static CameraHVBase Camera { get; set; }

        /// <summary>
        /// ステージマネージャー
        /// </summary>
        public static TutorialStage TutorialStageMng { get; set; }

        /// <summary>
        /// タイマー
        /// </summary>
        public static TimerSystem Timer { get; set; }

        /// <summary>
        /// ゲームUI
        /// </summary>
        public static TutorialGameUI TutorialUI { get; set; }
        
        /// <summary>
        /// シーンムービー制御
        /// </summary>
        public static CutSceneMng CutMng { get; set; }
        /// <summary>
        /// チュートリアルシーンムービー制御
        /// </summary>
        public static CutSceneMng TutorialCutMng { get; set; }


        /// <summary>
        /// イベントハブ
        /// </summary>
        public static TutorialEventHub EventHub { get; set; }

        /// <summary>
        /// データID
        /// </summary>
        public static TutorialDataSet DataSet { get; set; }

        /// <summary>
        /// ステージのアセットバンドル名
        /// </summary>
        public static string c_loadStage = "GameStageTutorial";

        /// <summary>
        /// シングルトンオブジェクトが持つデータをリセットする
        /// </summary>
        public static void ResetTutoData()
        {
            // Nulls every shared reference so a later tutorial run cannot pick up objects left
            // from an earlier one; c_loadStage is left as it is.
            Camera = null;
            TutorialStageMng = null;
            Timer = null;
            TutorialUI = null;
            CutMng = null;
            TutorialCutMng = null;
            EventHub = null;
            DataSet = null;
        }
    }
}
