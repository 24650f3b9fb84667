// Stand-in for the Unity engine (UnityEngine core): application paths, name and frame rate setting.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string productName => Assembly.GetEntryAssembly()?.GetName().Name ?? "Game";
        public static int targetFrameRate { get; set; } = -1;
    }
}
