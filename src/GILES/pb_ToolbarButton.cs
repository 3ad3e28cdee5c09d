/*
 * Gives toolbar buttons their Selectable, fetched lazily, and exposes its interactable state for
 * subclasses to set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GILES
{
    /// <summary>
    /// Base of the editor's toolbar buttons: gives them their Selectable and its interactable
    /// state.
    /// </summary>
    public class pb_ToolbarButton : MonoBehaviour
    {
        private Selectable _selectable;

        /// <summary>
        /// Empty unless a subclass overrides it.
        /// </summary>
        public virtual string tooltip
        {
            get { return ""; }
        }

        protected Selectable selectable
        {
            get
            {
                // Fetched on first use, so interactable works even when it is set before Start
                // runs.
                if (_selectable == null)
                    _selectable = GetComponent<Selectable>();
                return _selectable;
            }
        }

        public bool interactable
        {
            // Needs a Selectable on the same object; without one, selectable is null and this
            // throws.
            get { return selectable.interactable; }
            set { selectable.interactable = value; }
        }

        protected virtual void Start()
        {
            _selectable = GetComponent<Selectable>();
        }
    }
}
