// Stand-in for the Unity engine: UnityEngine.Rendering enums the scripts name.
namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }

    public enum IndexFormat { UInt16, UInt32 }
}
