// Stand-in for the SteamVR plugin (outside package): the base of the input actions, known by name.
namespace Valve.VR
{
    public abstract class SteamVR_Action
    {
        public string name { get; }

        protected SteamVR_Action(string name)
        {
            this.name = name;
            SteamVR_Input.Register(this);
        }
    }
}
