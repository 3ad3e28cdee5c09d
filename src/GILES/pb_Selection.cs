using System.Collections.Generic;
using GILES.Interface;
using UnityEngine;

namespace GILES
{
    /// <summary>
    /// The objects selected in the editor. Listeners hear of every change and of objects leaving
    /// the selection; the hierarchy's highlights follow the selection at the end of the frame, so
    /// a click on an entry still sees the highlights from before the click.
    /// </summary>
    public class pb_Selection : pb_MonoBehaviourSingleton<pb_Selection>
    {
        public Callback<IEnumerable<GameObject>> OnSelectionChange;
        public Callback<IEnumerable<GameObject>> OnRemovedFromSelection;

        private readonly List<GameObject> selected = new List<GameObject>();
        private readonly List<GameObject> highlighted = new List<GameObject>();

        /// <summary>
        /// The first selected object, or null.
        /// </summary>
        public static GameObject activeGameObject
        {
            get
            {
                instance.selected.RemoveAll(go => go == null);
                return instance.selected.Count > 0 ? instance.selected[0] : null;
            }
        }

        /// <summary>
        /// A copy of the selection, so it can be kept while the selection changes.
        /// </summary>
        public static IEnumerable<GameObject> gameObjects
        {
            get
            {
                instance.selected.RemoveAll(go => go == null);
                return new List<GameObject>(instance.selected);
            }
        }

        public static void AddOnSelectionChangeListener(Callback<IEnumerable<GameObject>> listener)
        {
            instance.OnSelectionChange += listener;
        }

        public static void AddOnRemovedFromSelectionListener(Callback<IEnumerable<GameObject>> listener)
        {
            instance.OnRemovedFromSelection += listener;
        }

        public static void Clear()
        {
            SetSelection(null);
        }

        /// <summary>
        /// Makes the object the only selected one; null empties the selection.
        /// </summary>
        public static void SetSelection(GameObject go)
        {
            List<GameObject> removed = instance.selected.FindAll(s => s != go);
            bool added = go != null && !instance.selected.Contains(go);

            instance.selected.Clear();
            if (go != null)
                instance.selected.Add(go);

            if (removed.Count > 0)
                instance.Removed(removed);
            if (removed.Count > 0 || added)
                OnExternalUpdate();
        }

        public static void AddToSelection(GameObject go)
        {
            if (go == null || instance.selected.Contains(go))
                return;

            instance.selected.Add(go);
            OnExternalUpdate();
        }

        public static void RemoveFromSelection(GameObject go)
        {
            if (!instance.selected.Remove(go))
                return;

            instance.Removed(new List<GameObject> { go });
            OnExternalUpdate();
        }

        /// <summary>
        /// Tells the change listeners that the selected objects changed.
        /// </summary>
        public static void OnExternalUpdate()
        {
            if (instance.OnSelectionChange != null)
                instance.OnSelectionChange(gameObjects);
        }

        private void Removed(List<GameObject> removed)
        {
            if (OnRemovedFromSelection != null)
                OnRemovedFromSelection(removed);
        }

        private void LateUpdate()
        {
            pb_Hierarchy hierarchy = FindObjectOfType<pb_Hierarchy>();
            if (hierarchy == null || hierarchy.inspectorScrollPanel == null)
                return;

            foreach (GameObject go in highlighted.FindAll(h => !selected.Contains(h)))
            {
                highlighted.Remove(go);
                hierarchy.RemoveSelected(go);
            }

            foreach (GameObject go in selected.FindAll(s => !highlighted.Contains(s)))
            {
                highlighted.Add(go);
                hierarchy.HighlightSelected(go);
            }
        }
    }
}
