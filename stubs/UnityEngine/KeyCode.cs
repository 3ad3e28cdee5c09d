// Stand-in for the Unity engine: key codes (the engine's numbering; mouse button i is Mouse0 + i).
namespace UnityEngine
{
    public enum KeyCode
    {
        Delete = 127, RightShift = 303, LeftShift = 304, LeftAlt = 308, Mouse0 = 323
    }
}
