// Stand-in for the SteamVR plugin (outside package): finds the input actions by name.
using System.Collections.Generic;

namespace Valve.VR
{
    public static class SteamVR_Input
    {
        private static readonly Dictionary<string, SteamVR_Action> actions = new Dictionary<string, SteamVR_Action>();

        internal static void Register(SteamVR_Action action)
        {
            actions[action.name] = action;
        }

        /// <summary>
        /// The action of the default set with this name, or null.
        /// </summary>
        public static T GetAction<T>(string actionName) where T : SteamVR_Action
        {
            _ = SteamVR_Actions._default;
            return actions.TryGetValue(actionName, out SteamVR_Action action) ? action as T : null;
        }
    }
}
