/*
 * Holds practice options on a scene object. GetStageID returns the StageID of the object Unity
 * finds first, or null when no active one exists.
 */
using UnityEngine;

namespace ChaseGame
{
    public class PracticeSettings : MonoBehaviour
    {
        public string StageID { get; set; } = "Shibuya01";
        public int CPULv { get; set; }
        public bool StartRole { get; set; }

        public static string GetStageID()
        {
            var settings = FindObjectOfType<PracticeSettings>();
            return settings != null ? settings.StageID : null;
        }
    }
}
