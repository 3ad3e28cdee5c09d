using System.Collections.Generic;

namespace GILES
{
    /// <summary>
    /// The editor's undo and redo stacks. Each entry is the group of changes registered together,
    /// with its description; a new registration empties the redo stack.
    /// </summary>
    public class Undo : pb_ScriptableObjectSingleton<Undo>
    {
        public Callback undoStackModified;
        public Callback redoStackModified;

        private readonly Stack<KeyValuePair<string, IUndo[]>> undoStack = new Stack<KeyValuePair<string, IUndo[]>>();
        private readonly Stack<KeyValuePair<string, IUndo[]>> redoStack = new Stack<KeyValuePair<string, IUndo[]>>();

        public static void RegisterState(IUndo state, string message)
        {
            RegisterStates(new IUndo[] { state }, message);
        }

        public static void RegisterStates(IUndo[] states, string message)
        {
            // An entry registered without a message is described by the kind of its first change.
            if (string.IsNullOrEmpty(message) && states.Length > 0)
                message = states[0].GetType().Name;

            instance.undoStack.Push(new KeyValuePair<string, IUndo[]>(message, states));
            instance.redoStack.Clear();
            instance.StacksModified();
        }

        /// <summary>
        /// Undoes the last entry, its changes in reverse order, and moves it to the redo stack.
        /// </summary>
        public static void PerformUndo()
        {
            if (instance.undoStack.Count == 0)
                return;

            var entry = instance.undoStack.Pop();
            for (int i = entry.Value.Length - 1; i >= 0; i--)
                entry.Value[i].ApplyUndo();

            instance.redoStack.Push(entry);
            instance.StacksModified();
        }

        /// <summary>
        /// Makes the last undone entry's changes again and moves it back to the undo stack.
        /// </summary>
        public static void PerformRedo()
        {
            if (instance.redoStack.Count == 0)
                return;

            var entry = instance.redoStack.Pop();
            foreach (IUndo state in entry.Value)
                state.ApplyRedo();

            instance.undoStack.Push(entry);
            instance.StacksModified();
        }

        /// <summary>
        /// Description of the entry PerformUndo would undo, or "" when there is none.
        /// </summary>
        public static string GetCurrentUndo()
        {
            return instance.undoStack.Count > 0 ? instance.undoStack.Peek().Key : "";
        }

        /// <summary>
        /// Description of the entry PerformRedo would apply, or "" when there is none.
        /// </summary>
        public static string GetCurrentRedo()
        {
            return instance.redoStack.Count > 0 ? instance.redoStack.Peek().Key : "";
        }

        private void StacksModified()
        {
            if (undoStackModified != null)
                undoStackModified();

            if (redoStackModified != null)
                redoStackModified();
        }
    }
}
