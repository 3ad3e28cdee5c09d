// Stand-in for the SteamVR plugin (outside package): the generated access to the action sets.
namespace Valve.VR
{
    public static class SteamVR_Actions
    {
        public static readonly SteamVR_Input_ActionSet_default _default = new SteamVR_Input_ActionSet_default();
    }
}
