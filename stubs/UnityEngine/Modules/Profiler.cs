// Stand-in for the Unity engine (UnityEngine.Profiling, UnityEngine.Serialization): memory figures read from the .NET runtime.
using System;
using System.Diagnostics;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        // No graphics device in the stand-in.
        public static long GetAllocatedMemoryForGraphicsDriver() => 0;
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetTotalAllocatedMemoryLong() => Process.GetCurrentProcess().WorkingSet64;
        public static long GetTotalReservedMemoryLong() => Process.GetCurrentProcess().PrivateMemorySize64;
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}
