// Stand-in for the Unity engine: UnityEngine.Experimental.AI. The scripts only import the namespace.
namespace UnityEngine.Experimental.AI
{
    public struct NavMeshLocation { }
}
