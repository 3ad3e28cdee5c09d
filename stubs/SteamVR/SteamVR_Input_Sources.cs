// Stand-in for the SteamVR plugin (outside package): the input sources an action is read from.
namespace Valve.VR
{
    public enum SteamVR_Input_Sources
    {
        Any,
        LeftHand,
        RightHand
    }
}
