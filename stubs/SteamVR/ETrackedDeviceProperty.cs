// Stand-in for the OpenVR runtime interface (outside package): device property names.
namespace Valve.VR
{
    public enum ETrackedDeviceProperty
    {
        Prop_RenderModelName_String
    }
}
