// Stand-in for the SteamVR plugin (outside package): an input action with an on/off state per
// source. No device is read: the host sets the state with SetState. A change is seen on the next
// frame that reads the action, and counts as down/up/changed for that whole frame.
using UnityEngine;

namespace Valve.VR
{
    public abstract class SteamVR_Action_In<SourceMap, SourceElement> : SteamVR_Action
    {
        private const int SourceCount = 3;
        private readonly bool[] state = new bool[SourceCount];
        private readonly bool[] current = new bool[SourceCount];
        private readonly bool[] previous = new bool[SourceCount];
        private int syncedFrame = -1;

        /// <summary>
        /// The host's reset of the engine (which restarts the frame count) also releases the action.
        /// </summary>
        protected SteamVR_Action_In(string name) : base(name)
        {
            EngineLoop.OnReset += () =>
            {
                lock (state)
                {
                    syncedFrame = -1;
                    System.Array.Clear(state);
                    System.Array.Clear(current);
                    System.Array.Clear(previous);
                }
            };
        }

        /// <summary>
        /// The host's part: presses or releases the action on one source.
        /// </summary>
        public void SetState(SteamVR_Input_Sources source, bool pressed)
        {
            lock (state)
            {
                state[(int)source] = pressed;
            }
        }

        private void Sync()
        {
            lock (state)
            {
                if (syncedFrame == Time.frameCount)
                {
                    return;
                }
                syncedFrame = Time.frameCount;
                for (int i = 0; i < SourceCount; i++)
                {
                    previous[i] = current[i];
                    current[i] = state[i];
                }
            }
        }

        /// <summary>
        /// Any reads every source.
        /// </summary>
        private static bool Read(bool[] values, SteamVR_Input_Sources source)
        {
            return source == SteamVR_Input_Sources.Any ? values[0] || values[1] || values[2] : values[(int)source];
        }

        protected bool Now(SteamVR_Input_Sources source)
        {
            Sync();
            return Read(current, source);
        }

        protected bool Before(SteamVR_Input_Sources source)
        {
            Sync();
            return Read(previous, source);
        }

        public bool GetChanged(SteamVR_Input_Sources inputSource)
        {
            return Now(inputSource) != Before(inputSource);
        }
    }
}
