// Stand-in for the SteamVR plugin (outside package): a button action; reports what the host set.
namespace Valve.VR
{
    public class SteamVR_Action_Boolean : SteamVR_Action_In<SteamVR_Action_Boolean_Source_Map, SteamVR_Action_Boolean_Source>
    {
        public SteamVR_Action_Boolean(string name) : base(name)
        {
        }

        public bool GetState(SteamVR_Input_Sources inputSource)
        {
            return Now(inputSource);
        }

        public bool GetStateDown(SteamVR_Input_Sources inputSource)
        {
            return Now(inputSource) && !Before(inputSource);
        }

        public bool GetStateUp(SteamVR_Input_Sources inputSource)
        {
            return !Now(inputSource) && Before(inputSource);
        }
    }
}
