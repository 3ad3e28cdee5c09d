/*
 * Zooms and scrolls a UI content rect with the mouse wheel. Each frame, Update resizes the rect to
 * fit its moved children. It then checks that the pointer is inside the camera view and that this
 * object is among the UI raycast hits. Only then does the wheel change the scale. Zooming clamps
 * the uniform scale to the min and max zoom and moves the ScrollRect to the pointer's relative
 * position. AutoScroll drifts the scroll toward a point, and Start must run first because it sets
 * Instance, the rect and the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class ScrollScaler : MonoBehaviour
{
    public ScrollRect scrollRect;
    public Scrollbar vertical, horizontal;
    public CanvasGroup window;
    private RectTransform rectTransform;
    private Camera mainCamera;
    public float maxZoom = 1.0f, minZoom = 0.4f;
    public float step = 0.1f;
    public float margin = 1500;
    /// <summary>
    /// Set in Start, so it is null until then, and the last instance to start replaces any earlier
    /// one.
    /// </summary>
    public static ScrollScaler Instance { get; private set; }

    void Start()
    {
        Instance = this;
        rectTransform = GetComponent<RectTransform>();
        mainCamera = Camera.main;
    }

    private void ResizeRect()
    {
        // The size is twice the largest absolute anchored offset plus margin: children at
        // (300,-700) with margin 1500 give 2100 by 2900. If no child counts, the size is margin by
        // margin.
        float maxX = 0, maxY = 0;
        foreach (Transform child in transform)
        {
            // Only children whose hasChanged flag is set are measured, and nothing here clears
            // that flag.
            if (child.hasChanged)
            {
                Vector2 childPos = child.GetComponent<RectTransform>().anchoredPosition;
                if (Mathf.Abs(childPos.x) > maxX) maxX = Mathf.Abs(childPos.x);
                if (Mathf.Abs(childPos.y) > maxY) maxY = Mathf.Abs(childPos.y);
            }
        }

        maxX *= 2;
        maxY *= 2;
        maxX += margin;
        maxY += margin;

        rectTransform.sizeDelta = new Vector2(maxX, maxY);
    }

    void Update()
    {
        // Input is ignored while the window is mostly transparent or while an object named
        // "Dropdown List" exists anywhere in the scene.
        if (window.alpha < .5f || GameObject.Find("Dropdown List")) return;

        ResizeRect();
        var mousePos = mainCamera.ScreenToViewportPoint(Input.mousePosition);
        if (mousePos.x < 0 || mousePos.x > 1 || mousePos.y < 0 || mousePos.y > 1 ||
            !EventSystem.current.IsPointerOverGameObject()) { return; }

        // configure "EventSystem.Current.RaycastAll" with mouse position
        var raycastResults = GetEventSystemRaycastResults();

        // determine if any are for scaler window, aka is pointer not over any window allowing scaler to check for events
        bool overScaler = false;
        // RaycastAll returns every hit, so this object only needs to be among them, not topmost.
        foreach (var r in raycastResults)
        {
            if (r.gameObject == gameObject)
            {
                overScaler = true;
                break;
            }
        }
        if (!overScaler) { return; }
        
        // Only the x scale is checked because zooming always scales all axes equally.
        if (Input.mouseScrollDelta.y > 0 && transform.localScale.x < maxZoom)
        {
            ZoomIn();
        }
        if (Input.mouseScrollDelta.y < 0 && transform.localScale.x > minZoom)
        {
            ZoomOut();
        }
    }

    static List<RaycastResult> GetEventSystemRaycastResults()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        return raycastResults;
    }
    void ZoomOut()
    {
        // The null camera matches a screen-space overlay canvas; if the pointer can't be mapped,
        // nothing changes.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, null, out var localPoint))
            return;

        // This is computed before scaling and clamped to 0..1, so the rect centre gives (0.5,0.5)
        // and scrolling centres on it.
        var pointNormalized = Rect.PointToNormalized(rectTransform.rect, localPoint);

        // Scaling from 0.45 by a step of 0.1 gives 0.35, which is then clamped up to 0.4.
        transform.localScale += Vector3.one * -step;
        if (transform.localScale.x < minZoom)
            transform.localScale = Vector3.one * minZoom;

        scrollRect.verticalNormalizedPosition = pointNormalized.y;
        scrollRect.horizontalNormalizedPosition = pointNormalized.x;
    }

    void ZoomIn()
    {
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, null, out var localPoint))
            return;

        var pointNormalized = Rect.PointToNormalized(rectTransform.rect, localPoint);

        transform.localScale += Vector3.one * step;
        if (transform.localScale.x > maxZoom)
            transform.localScale = Vector3.one * maxZoom;

        scrollRect.verticalNormalizedPosition = pointNormalized.y;
        scrollRect.horizontalNormalizedPosition = pointNormalized.x;
    }

    public void AutoScroll(Vector2 mousePos)
    {
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, mousePos, null, out var localPoint))
        { return; }

        // This check uses the live mouse position rather than mousePos.
        var raycastResults = GetEventSystemRaycastResults();
        foreach (var r in raycastResults)
        {
            if (r.gameObject == gameObject)
            {
                return;
            }
        }

        var pointNormalized = Rect.PointToNormalized(rectTransform.rect, localPoint);
        // Each call moves 2% of the remaining distance: from 0 toward 1 gives 0.02, then 0.0396.
        scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, pointNormalized.y, .02f);
        scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, pointNormalized.x, .02f);
    }
}
