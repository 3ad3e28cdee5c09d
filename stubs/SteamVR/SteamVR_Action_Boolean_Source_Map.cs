// Stand-in for the SteamVR plugin (outside package): type argument of the boolean action's base.
namespace Valve.VR
{
    public class SteamVR_Action_Boolean_Source_Map
    {
    }
}
