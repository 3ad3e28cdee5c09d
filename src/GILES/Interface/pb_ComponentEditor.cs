using System.Collections.Generic;
using UnityEngine;

namespace GILES.Interface
{
    /// <summary>
    /// Base of the inspector panels: a panel edits one component, its target; the derived editors
    /// build their rows in InitializeGUI.
    /// </summary>
    public class pb_ComponentEditor : MonoBehaviour
    {
        /// <summary>
        /// The engine's own object properties, which no panel shows.
        /// </summary>
        public static readonly List<string> ignoreProperties = new List<string>
        {
            "name", "tag", "hideFlags", "enabled", "useGUILayout", "runInEditMode"
        };

        protected Component target;

        /// <summary>
        /// Makes this panel edit the component and builds its rows.
        /// </summary>
        public void SetComponent(Component component)
        {
            target = component;
            InitializeGUI();
        }

        protected virtual void InitializeGUI()
        {
        }

        /// <summary>
        /// Shows the current values in every row of the panel.
        /// </summary>
        protected void UpdateGUI()
        {
            foreach (pb_TypeInspector inspector in GetComponentsInChildren<pb_TypeInspector>(true))
                inspector.UpdateGUI();
        }
    }
}
