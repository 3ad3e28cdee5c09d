// Stand-in for the OpenVR runtime interface (outside package): result of a property read.
namespace Valve.VR
{
    public enum ETrackedPropertyError
    {
        TrackedProp_Success
    }
}
