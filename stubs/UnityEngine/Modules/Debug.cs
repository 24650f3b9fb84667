// Stand-in for the Unity engine (UnityEngine.Debug): log output printed to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // The stand-in runs as a release (cabinet) build; a test may switch it on.
        public static bool isDebugBuild { get; set; }
        static void Write(string level, object message) => Console.WriteLine(level == null ? $"{message}" : $"[{level}] {message}");
        public static void Log(object message) => Write(null, message);
        public static void Log(object message, Object context) => Write(null, message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
