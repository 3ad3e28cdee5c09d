// Stand-in for CurvedUI (outside package): bends a graphic onto its canvas; here it only finds the
// canvas settings it would follow.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUIVertexEffect : MonoBehaviour
    {
        private CurvedUISettings settings;

        /// <summary>
        /// Looks the settings up in the parents, again when forced or not yet found.
        /// </summary>
        public CurvedUISettings FindParentSettings(bool forceNew = false)
        {
            if (forceNew || !settings)
            {
                settings = GetComponentInParent<CurvedUISettings>();
            }
            return settings;
        }
    }
}
