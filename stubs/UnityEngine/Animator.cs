// Stand-in for the Unity engine: Animator (nothing is animated). It keeps the triggers set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>The host's part: the triggers set, in order; no state machine here takes them back.</summary>
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
    }
}
