// Stand-in for the Unity engine: the scroll view. The normalized positions are worked out from the
// content's rect against the viewport's, and setting one moves the content (no dragging).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, there is no dragging, inertia, elasticity or vertical scrollbar. SetNormalized
    /// moves the content and raises onValueChanged in the same call, where Unity raises it from its
    /// late update. The horizontal scrollbar's listener is swapped only while the scroll view is
    /// active.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        Scrollbar m_HorizontalScrollbar;

        /// <summary>Moving the scrollbar scrolls the content; scrolling moves the scrollbar.</summary>
        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set
            {
                if (isActiveAndEnabled)
                    OnDisable();
                m_HorizontalScrollbar = value;
                if (isActiveAndEnabled)
                    OnEnable();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontal);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontal);
            base.OnDisable();
        }

        void SetHorizontal(float value) => horizontalNormalizedPosition = value;

        RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        /// <summary>The content's rect in the viewport's space.</summary>
        Bounds ContentBounds()
        {
            Rect r = content.rect;
            var b = new Bounds(viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin))), Vector3.zero);
            b.Encapsulate(viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax))));
            return b;
        }

        float GetNormalized(int axis)
        {
            if (content == null)
                return 0f;
            Bounds cb = ContentBounds();
            Rect view = viewRect.rect;
            float hidden = cb.size[axis] - view.size[axis];
            if (hidden <= 0f)
                return view.min[axis] > cb.min[axis] ? 1f : 0f;
            return (view.min[axis] - cb.min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null)
                return;
            Bounds cb = ContentBounds();
            Rect view = viewRect.rect;
            float hidden = cb.size[axis] - view.size[axis];
            float delta = view.min[axis] - value * hidden - cb.min[axis];
            if (Mathf.Abs(delta) <= 0.01f)
                return;
            Vector2 p = content.anchoredPosition;
            p[axis] += delta;
            content.anchoredPosition = p;
            if (axis == 0 && m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.SetValueWithoutNotify(value);
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
