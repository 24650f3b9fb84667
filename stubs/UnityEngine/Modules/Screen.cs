// Stand-in for the Unity engine (UnityEngine Display, Screen, QualitySettings): state the player or a test sets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Display
    {
        public static Display[] displays = { new Display() };
        public bool active { get; set; } = true;
    }

    public static class QualitySettings
    {
        static int level;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
