// Stand-in for the Unity engine: UnityEngine.Assertions. The scripts only import the namespace.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
