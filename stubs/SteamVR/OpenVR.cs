// Stand-in for the OpenVR runtime interface (outside package): System is null while no VR
// runtime runs, which is always the case unless the host sets one.
namespace Valve.VR
{
    public static class OpenVR
    {
        public static CVRSystem System { get; set; }
    }
}
