// Stand-in for the OpenVR runtime interface (outside package): whether a device is in use.
namespace Valve.VR
{
    public enum EDeviceActivityLevel
    {
        k_EDeviceActivityLevel_Idle,
        k_EDeviceActivityLevel_UserInteraction
    }
}
