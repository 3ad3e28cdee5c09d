// Stand-in for the Unity engine: XR settings (no headset; the switch is kept).
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
