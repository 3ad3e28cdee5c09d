// Stand-in for the Unity engine: the base of the UI graphics; they keep their state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        protected Material m_Material;

        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material(Shader.Find("UI/Default")); set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The drawing order within the canvas (-1 when not under an active canvas).</summary>
        public int depth
        {
            get
            {
                Canvas c = GetComponentInParent<Canvas>();
                if (c == null || !isActiveAndEnabled)
                    return -1;
                return System.Array.IndexOf(c.GetComponentsInChildren<Graphic>(), this);
            }
        }

        public virtual void SetAllDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
