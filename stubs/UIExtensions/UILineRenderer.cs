// Stand-in for Unity UI Extensions (outside package): a line through points in a UI canvas. It
// keeps its points and style; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public enum BezierType
        {
            Catenary = 1
        }

        [SerializeField]
        private Vector2[] m_points = new Vector2[2];

        [SerializeField]
        private float lineThickness = 2f;

        [SerializeField]
        private BezierType bezierMode;

        /// <summary>
        /// Points relative to the line's own position; a new line has two at its origin.
        /// </summary>
        public Vector2[] Points
        {
            get => m_points;
            set => m_points = value;
        }

        public float LineThickness
        {
            get => lineThickness;
            set => lineThickness = value;
        }

        public BezierType BezierMode
        {
            get => bezierMode;
            set => bezierMode = value;
        }
    }
}
