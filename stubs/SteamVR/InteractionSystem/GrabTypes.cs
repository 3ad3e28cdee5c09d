// Stand-in for the SteamVR Interaction System (outside package): how a hand grabs.
namespace Valve.VR.InteractionSystem
{
    public enum GrabTypes
    {
        None,
        Pinch,
        Grip
    }
}
