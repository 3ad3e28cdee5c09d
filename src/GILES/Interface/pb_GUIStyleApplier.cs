/*
 * Applies a pb_GUIStyle to every Graphic and Selectable on this object and its descendants, once
 * on Awake unless ignoreStyle is set, or on demand through ApplyStyle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// Applies style to a game object when it awakes. Handy for creating UI.
    /// </summary>
    public class pb_GUIStyleApplier : MonoBehaviour
    {
        public bool ignoreStyle;
        public pb_GUIStyle style;

        void Awake()
        {
            if (!ignoreStyle)
                ApplyStyle();
        }

        public void ApplyStyle()
        {
            if (style == null || ignoreStyle)
                return;

            ApplyRecursive(gameObject);
        }

        void ApplyRecursive(GameObject go)
        {
            foreach (Graphic g in go.GetComponents<Graphic>())
                style.Apply(g);

            foreach (Selectable s in go.GetComponents<Selectable>())
                style.Apply(s);

            // Recursion stops at any child that carries its own pb_GUIStyleApplier, so that
            // subtree is left to its own applier and style.
            foreach (Transform t in go.transform)
                if (t.gameObject.GetComponent<pb_GUIStyleApplier>() == null)
                    ApplyRecursive(t.gameObject);
        }
    }
}
