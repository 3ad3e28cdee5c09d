// Stand-in for the OpenVR runtime interface (outside package): kinds of tracked devices.
namespace Valve.VR
{
    public enum ETrackedDeviceClass
    {
        Invalid,
        GenericTracker = 3
    }
}
