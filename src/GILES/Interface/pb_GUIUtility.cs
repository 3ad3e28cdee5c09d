using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// Builds the small UI parts the inspector and hierarchy panels are made of.
    /// </summary>
    public static class pb_GUIUtility
    {
        public static void AddVerticalLayoutGroup(GameObject go)
        {
            if (go.GetComponent<VerticalLayoutGroup>() == null)
                go.AddComponent<VerticalLayoutGroup>();
        }

        /// <summary>
        /// A vertical panel whose first child, "Label Field", shows the label.
        /// </summary>
        public static GameObject CreateLabeledVerticalPanel(string label)
        {
            GameObject panel = new GameObject(label);
            AddVerticalLayoutGroup(panel);

            CreateLabel(label).transform.SetParent(panel.transform, false);

            return panel;
        }

        /// <summary>
        /// A "Label Field" object with a Text showing the label.
        /// </summary>
        public static GameObject CreateLabel(string label)
        {
            GameObject go = new GameObject("Label Field");
            go.AddComponent<Text>().text = label;
            return go;
        }
    }
}
