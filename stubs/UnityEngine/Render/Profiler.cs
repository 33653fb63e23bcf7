// Stand-in for the legacy UnityEngine.Profiler (Unity engine): memory figures read from the .NET runtime.
namespace UnityEngine
{
    public static class Profiler
    {
        public static uint GetMonoUsedSize() { return (uint)System.Math.Min(uint.MaxValue, System.GC.GetTotalMemory(false)); }
        public static uint GetMonoHeapSize() { return (uint)System.Math.Min(uint.MaxValue, System.Math.Max(System.GC.GetTotalMemory(false), System.GC.GetGCMemoryInfo().HeapSizeBytes)); }
    }
}
