/*
 * The four lists are index-aligned, one entry per non-null object, and record each object's
 * parent, sibling place and own active flag before anything moves.
 */
using System.Collections.Generic;
using GILES.Interface;
using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Deletes the given objects when made. A deleted object is taken out of the level (to the
    /// root, inactive) and kept, so undo puts it back under its parent at its place.
    /// </summary>
    public class UndoDelete : IUndo
    {
        private readonly List<GameObject> objects = new List<GameObject>();
        private readonly List<Transform> parents = new List<Transform>();
        private readonly List<int> siblingIndices = new List<int>();
        private readonly List<bool> wasActive = new List<bool>();

        public UndoDelete(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                // Skipping nulls here keeps the lists aligned, so index i describes the same
                // object in every list.
                if (go == null)
                    continue;

                this.objects.Add(go);
                parents.Add(go.transform.parent);
                siblingIndices.Add(go.transform.GetSiblingIndex());
                wasActive.Add(go.activeSelf);
            }

            // Creating the entry performs the deletion, so the caller only registers it for undo.
            ApplyRedo();
        }

        public void ApplyUndo()
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                if (objects[i] == null)
                    continue;

                // Keeping the world position lets the object's pose survive the trip to the root
                // and back.
                objects[i].transform.SetParent(parents[i], true);
                objects[i].transform.SetSiblingIndex(siblingIndices[i]);
                // Redo deactivated every object, so the recorded activeSelf is put back rather
                // than assumed true.
                objects[i].SetActive(wasActive[i]);
            }

            RebuildHierarchy();
        }

        public void ApplyRedo()
        {
            foreach (GameObject go in objects)
            {
                if (go == null)
                    continue;

                go.SetActive(false);
                go.transform.SetParent(null, true);
            }

            RebuildHierarchy();
        }

        private static void RebuildHierarchy()
        {
            // When no hierarchy panel is found, the refresh is skipped.
            pb_Hierarchy hierarchy = Object.FindObjectOfType<pb_Hierarchy>();
            if (hierarchy != null)
                hierarchy.RebuildInspector();
        }
    }
}
