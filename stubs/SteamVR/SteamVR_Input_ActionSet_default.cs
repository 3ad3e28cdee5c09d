// Stand-in for the SteamVR plugin (outside package): the default action set the project binds.
namespace Valve.VR
{
    public class SteamVR_Input_ActionSet_default
    {
        /// <summary>
        /// Made here in code; unlike SteamVR, no actions file or controller binding feeds them.
        /// </summary>
        public readonly SteamVR_Action_Boolean Teleport = new SteamVR_Action_Boolean("Teleport");
        public readonly SteamVR_Action_Boolean GrabPinch = new SteamVR_Action_Boolean("GrabPinch");
        public readonly SteamVR_Action_Boolean GrabGrip = new SteamVR_Action_Boolean("GrabGrip");
        public readonly SteamVR_Action_Boolean SnapTurnDown = new SteamVR_Action_Boolean("SnapTurnDown");
        public readonly SteamVR_Action_Boolean SnapTurnUp = new SteamVR_Action_Boolean("SnapTurnUp");
        public readonly SteamVR_Action_Boolean Menu = new SteamVR_Action_Boolean("Menu");
        public readonly SteamVR_Action_Boolean Scroll = new SteamVR_Action_Boolean("Scroll");
        public readonly SteamVR_Action_Vector2 Touch = new SteamVR_Action_Vector2("Touch");
    }
}
