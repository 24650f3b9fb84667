/*
 * Static values shared by all customize scenes: the displayed role, the current step, the
 * countdown timer, the canvas camera and a FirstCall flag. Each has a default that ResetData
 * restores. CustomizeSelectRoot calls ResetData on start and then assigns the camera and timer;
 * subscenes read and change the step and role.
 */
using ChaseGame.Timer;
using UnityEngine;

namespace ChaseGame.Customize
{
    public class CustomizeSceneData : MonoBehaviour
    {
        public static CustomizeConstants.DisplayRole CharaRole { get; set; } = CustomizeConstants.DisplayRole.Hito;

        public static CustomizeSelectRoot.CustomizeStep Step { get; set; } = CustomizeSelectRoot.CustomizeStep.CharacterSelect;

        /// <summary>
        /// Null until the root scene assigns it; readers check for null before using it.
        /// </summary>
        public static TimerSystem TimerSystem { get; set; } = null;

        public static Camera MainCamera { get; set; } = null;

        public static bool FirstCall { get; set; } = false;

        public static void ResetData()
        {
            CharaRole   = CustomizeConstants.DisplayRole.Hito;
            Step        = CustomizeSelectRoot.CustomizeStep.CharacterSelect;
            TimerSystem = null;
            MainCamera  = null;
            FirstCall   = false;
        }
    }
}
