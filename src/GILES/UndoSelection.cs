using System.Collections.Generic;
using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Keeps the selection as it is when made; undo selects it again, redo restores the selection
    /// that undo replaced.
    /// </summary>
    public class UndoSelection : IUndo
    {
        private readonly List<GameObject> selection;
        private List<GameObject> redoSelection = new List<GameObject>();

        public UndoSelection()
        {
            selection = new List<GameObject>(pb_Selection.gameObjects);
        }

        public void ApplyUndo()
        {
            redoSelection = new List<GameObject>(pb_Selection.gameObjects);
            Select(selection);
        }

        public void ApplyRedo()
        {
            Select(redoSelection);
        }

        private static void Select(List<GameObject> objects)
        {
            pb_Selection.Clear();
            foreach (GameObject go in objects)
                pb_Selection.AddToSelection(go);
        }
    }
}
