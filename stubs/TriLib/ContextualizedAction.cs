// Stand-in for TriLib (outside package): an action queued to run later on the main thread.
using System;

namespace TriLibCore.General
{
    public class ContextualizedAction
    {
        private readonly Action action;

        public ContextualizedAction(Action action)
        {
            this.action = action;
        }

        public void Invoke()
        {
            action?.Invoke();
        }
    }
}
