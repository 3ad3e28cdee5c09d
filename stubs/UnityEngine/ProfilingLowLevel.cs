// Stand-in for the Unity engine: Unity.Profiling.LowLevel. The scripts only import the namespace.
namespace Unity.Profiling.LowLevel
{
    public enum MarkerFlags { Default = 0 }
}
