// Stand-in for the Unity engine: the UI canvas, canvas renderer and canvas group (nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c != null)
                        root = c;
                return root;
            }
        }

        /// <summary>A root overlay canvas covers the screen: its units are screen pixels, its origin the
        /// lower left. Done when the UI is raycast, as the engine lays the canvas out before that.</summary>
        internal void FitScreen()
        {
            if (renderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null || !(transform is RectTransform rt))
                return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localPosition = new Vector3(Screen.width * rt.pivot.x, Screen.height * rt.pivot.y, 0f);
            rt.localRotation = Quaternion.identity;
            rt.localScale = Vector3.one;
        }
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
