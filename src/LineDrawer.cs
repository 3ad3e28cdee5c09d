/*
 * Draws and maintains UI connection lines between RectTransform anchors, keeping each one in a
 * dictionary under a generated GUID. A connection is built in order: StartConnection creates the
 * line and stores it as the in-progress one, DragConnection moves its free end, and then one
 * EndConnection overload either completes it or deletes it. ReDraw re-anchors every line attached
 * to an action, and UpdateLine then rebuilds that line's path, adding corner points so it bends
 * around ActionObjects its straight segment crosses. Each line's RectTransform is scaled by the
 * reciprocal of its parent's lossy scale, and its thickness is multiplied by that scale's x.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class LineDrawer : MonoBehaviour
{
    /// <summary>
    /// Parent under which AddLine instantiates every line prefab.
    /// </summary>
    public GameObject UIParent;

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static LineDrawer Instance { get; private set; }

    public GameObject linePrefab;

    public Canvas canvas;

    /// <summary>
    /// Registered lines keyed by their GUID id, which is also each line GameObject's name.
    /// </summary>
    private Dictionary<string, LineObject> lines;

    [SerializeField]
    private RectTransform canvasRect;

    [SerializeField]
    private LineObject actualLine;

    /// <summary>
    /// Base thickness, multiplied by the parent's lossy x scale wherever it is applied.
    /// </summary>
    public float LineWidth = 8.95f;

    private void Awake()
    {
        Instance = this;
        // Falls back to the assigned canvas's RectTransform when none was serialized.
        if (!canvasRect)
        {
            canvasRect = canvas.GetComponent<RectTransform>();
        }

        lines = new Dictionary<string, LineObject>();
    }

    internal void UpdateLines()
    {
        foreach (KeyValuePair<string, LineObject> pair in lines)
        {
            UpdateLine(pair.Value);
        }
    }

    /// <summary>
    /// Resets the path to two points, start and end, in the renderer's local space, and then
    /// inserts detour corners before the last point for each ActionObject crossed. Because inserts
    /// always go before the end point, every action is tested against the same straight
    /// start-to-end segment.
    /// </summary>
    internal void UpdateLine(LineObject o)
    {
        UILineRenderer lr = o.lineRenderer;
        // If reading Points[0] or endRect throws, the line is left as it is and no routing or
        // rescaling happens.
        try
        {
            lr.Points = new Vector2[2] { lr.Points[0], o.endRect.position - lr.transform.position };
        }
        catch (System.Exception)
        {
            return;
        }

        // Actions are handled nearest first, measured from the line's origin.
        foreach (ActionObject item in FindObjectsOfType<ActionObject>().OrderBy(ao => Vector3.Distance(lr.transform.position, ao.transform.position)))
        {
            List<Vector2> sides = item.GetSides();
            List<Vector2> intersections = new List<Vector2>();

            // Walks consecutive corners; the closing edge from sides[3] back to sides[0] is tested
            // separately below, so GetSides must return at least four corners.
            for (int i = 0; i < sides.Count - 1; i++)
            {
                Vector2 a1 = sides[i];
                Vector2 a2 = sides[i + 1];
                Vector2 intersection;
                if (Intersects(lr.transform.position, (Vector2)lr.transform.position + lr.Points[lr.Points.Length - 1], a1, a2, out intersection))
                {
                    intersections.Add(intersection);
                }
            }
            Vector2 p1 = sides[3];
            Vector2 p2 = sides[0];
            if (Intersects(lr.transform.position, (Vector2)lr.transform.position + lr.Points[lr.Points.Length - 1], p1, p2, out Vector2 n))
            {
                intersections.Add(n);
            }

            // Entry and exit hits: each is snapped to its nearest corner and both corners are
            // inserted. If they differ in both axes, for example (0,0) and (10,5), the extra
            // corner (0,5) is added so the path turns at right angles.
            if (intersections.Count == 2)
            {
                intersections = intersections.OrderBy(i => Vector2.Distance(lr.transform.position, i)).ToList();
                Vector2 i0 = ClosestPoint(intersections[0], sides);
                Vector2 i2 = ClosestPoint(intersections[1], sides);

                intersections.Insert(1, i0);
                int index = 2;
                bool diagonal = false;
                if (i0.x != i2.x && i0.y != i2.y)
                {
                    intersections.Insert(index, new Vector2(i0.x, i2.y));
                    index++;
                    diagonal = true;
                }
                intersections.Insert(index, i2);

                List<Vector2> points = lr.Points.ToList();
                Vector2 offset = -lr.transform.position;
                points.Insert(points.Count - 1, i0 + offset);
                if (diagonal)
                {
                    points.Insert(points.Count - 1, new Vector2(i0.x, i2.y) + offset);
                }
                points.Insert(points.Count - 1, i2 + offset);
                lr.Points = points.ToArray();
            }

            // A single hit within 10 units of either end is ignored; otherwise the nearest corner
            // is added as one bend.
            if (intersections.Count == 1)
            {
                List<Vector2> points = lr.Points.ToList();
                Vector2 offset = -lr.transform.position;
                if (Vector2.Distance(intersections[0] + offset, points[0]) < 10 || Vector2.Distance(intersections[0] + offset, points.Last())<10)
                {
                }
                else
                {
                    Vector2 corner = ClosestPoint(intersections[0], sides);
                    points.Insert(points.Count - 1, corner + offset);
                    lr.Points = points.ToArray();
                }
            }
        }

        // The parent scale is cancelled through its reciprocal; an all-zero scale skips this step.
        if (o.lineRenderer.transform.parent.transform.lossyScale != Vector3.zero)
        {
            o.lineRenderer.rectTransform.localScale = Divide(1, o.lineRenderer.transform.parent.transform.lossyScale);
            o.lineRenderer.LineThickness = LineWidth * o.lineRenderer.transform.parent.transform.lossyScale.x;
        }

    }

    /// <summary>
    /// Linear scan for the nearest point; returns Vector2.zero when nothing lies closer than 9999.
    /// </summary>
    private Vector2 ClosestPoint(Vector2 point, List<Vector2> points)
    {
        float distance = 9999;
        Vector2 best = Vector2.zero;
        foreach (Vector2 p in points)
        {
            float dis = Vector2.Distance(point, p);
            if (dis < distance)
            {
                distance = dis;
                best = p;
            }
        }
        return best;
    }

    /// <summary>
    /// Creates a line from the prefab with Catenary bezier mode and registers it before returning.
    /// </summary>
    public LineObject AddLine()
    {
        LineObject lo = new LineObject();
        lo.id = System.Guid.NewGuid().ToString();
        lo.lineRenderer = Instantiate(linePrefab, UIParent.transform).GetComponent<UILineRenderer>();
        lo.lineRenderer.BezierMode = UILineRenderer.BezierType.Catenary;
        lo.lineRenderer.gameObject.name = lo.id;
        lines.Add(lo.id, lo);
        return lo;
    }

    /// <summary>
    /// Parametric segment test: t is the position along a1-a2 and u along b1-b2, both of which must
    /// lie in [0,1]. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives a cross product of 4 and t = u
    /// = 0.5, so the result is (1,0).
    /// </summary>
    private static bool Intersects(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
    {
        intersection = Vector2.zero;

        var b = a2 - a1;
        var d = b2 - b1;
        var bDotDPerp = b.x * d.y - b.y * d.x;

        // A zero cross product means the segments are parallel or collinear, which counts as no
        // intersection.
        if (bDotDPerp == 0)
        {
            return false;
        }

        var c = b1 - a1;
        var t = (c.x * d.y - c.y * d.x) / bDotDPerp;
        if (t < 0 || t > 1)
        {
            return false;
        }

        var u = (c.x * b.y - c.y * b.x) / bDotDPerp;
        if (u < 0 || u > 1)
        {
            return false;
        }

        intersection = a1 + t * b;

        return true;
    }

    /// <summary>
    /// Unknown ids throw from the dictionary indexer.
    /// </summary>
    public void RemoveLine(string lineId)
    {
        RemoveLine(lines[lineId]);
    }

    public void RemoveLine(LineObject lineObj)
    {
        // Destroys the line object at once and then unregisters it.
        DestroyImmediate(lineObj.lineRenderer.gameObject);
        lines.Remove(lineObj.id);
    }

    public Vector2 GetCanvasSize()
    {
        // Width is returned negated.
        return new Vector2(-canvasRect.rect.width, canvasRect.rect.height);
    }

    public Vector2 GetCanvasOffset()
    {
        return new Vector2(canvasRect.position.x, canvasRect.position.y);
    }

    /// <summary>
    /// Re-anchors every line attached to the action, writes the two points in place, marks the
    /// graphic dirty, and resizes the rect. Example: x from 100 to 300 with width 8.95 gives (200 +
    /// 8.95) * 2 = 417.9. UpdateLine then re-routes the line.
    /// </summary>
    public void ReDraw(string id)
    {
        foreach (KeyValuePair<string, LineObject> pair in GetLinesByActionId(id))
        {
            pair.Value.lineRenderer.rectTransform.position = pair.Value.startRect.transform.position;

            if (pair.Value.lineRenderer.transform.parent.transform.lossyScale != Vector3.zero)
            {
                pair.Value.lineRenderer.rectTransform.localScale = Divide(1, pair.Value.lineRenderer.transform.parent.transform.lossyScale);
                pair.Value.lineRenderer.LineThickness = LineWidth * pair.Value.lineRenderer.transform.parent.transform.lossyScale.x;
            }

            pair.Value.lineRenderer.Points[0] = Vector2.zero;
            pair.Value.lineRenderer.Points[1] = pair.Value.endRect.transform.position - pair.Value.startRect.transform.position;
            pair.Value.lineRenderer.SetAllDirty();
            (pair.Value.lineRenderer.gameObject.transform as RectTransform).SetWidth((Mathf.Abs(pair.Value.startRect.position.x - pair.Value.endRect.position.x) + LineWidth) * 2);
            (pair.Value.lineRenderer.gameObject.transform as RectTransform).SetHeight((Mathf.Abs(pair.Value.startRect.position.y - pair.Value.endRect.position.y) + LineWidth) * 2);
            UpdateLine(pair.Value);
        }
    }

    public void StartConnection(RectTransform startRect, string outputID, bool blue = false)
    {
        // Both points start at zero, so the new line has no length until it is dragged.
        actualLine = AddLine();
        if (blue)
        {
            actualLine.lineRenderer.color = new Color(0f, 0.7883066f, 0.8679245f);
        }
        actualLine.startRect = startRect;
        actualLine.startID = outputID;
        actualLine.lineRenderer.rectTransform.position = actualLine.startRect.transform.position;
        actualLine.lineRenderer.rectTransform.localScale = Divide(1, actualLine.lineRenderer.transform.parent.transform.lossyScale);
        actualLine.lineRenderer.LineThickness = LineWidth * actualLine.lineRenderer.transform.parent.transform.lossyScale.x;
        actualLine.lineRenderer.Points[0] = Vector2.zero;
        actualLine.lineRenderer.Points[1] = actualLine.lineRenderer.Points[0];
    }

    /// <summary>
    /// Completes the line started by StartConnection and returns it; weldParent draws it yellow.
    /// </summary>
    public LineObject EndConnection(RectTransform endRect, string inputID, bool weldParent = false)
    {
        actualLine.endRect = endRect;
        if (weldParent)
        {
            actualLine.lineRenderer.color = Color.yellow;

        }
        actualLine.lineRenderer.rectTransform.position = actualLine.startRect.transform.position;
        actualLine.lineRenderer.rectTransform.localScale = Divide(1, actualLine.lineRenderer.transform.parent.transform.lossyScale);
        actualLine.lineRenderer.LineThickness = LineWidth * actualLine.lineRenderer.transform.parent.transform.lossyScale.x;
        actualLine.lineRenderer.Points[1] = actualLine.endRect.transform.position - actualLine.startRect.transform.position;
        actualLine.lineRenderer.SetAllDirty();
        actualLine.endID = inputID;
        (actualLine.lineRenderer.gameObject.transform as RectTransform).SetWidth((Mathf.Abs(actualLine.startRect.position.x - actualLine.endRect.position.x) + LineWidth) * 2);
        (actualLine.lineRenderer.gameObject.transform as RectTransform).SetHeight((Mathf.Abs(actualLine.startRect.position.y - actualLine.endRect.position.y) + LineWidth) * 2);
        return actualLine;
    }

    /// <summary>
    /// Cancels the in-progress connection by removing its line.
    /// </summary>
    public void EndConnection()
    {
        RemoveLine(actualLine);
    }

    public void DragConnection(Vector2 position)
    {
        Vector2 origin = new Vector2(actualLine.startRect.transform.position.x, actualLine.startRect.transform.position.y);
        actualLine.lineRenderer.LineThickness = LineWidth * actualLine.lineRenderer.transform.parent.transform.lossyScale.x;
        // The end point is stored relative to the start anchor, and the rect is sized from it as
        // in ReDraw.
        actualLine.lineRenderer.Points[1] = position - origin;
        actualLine.lineRenderer.SetAllDirty();
        (actualLine.lineRenderer.gameObject.transform as RectTransform).SetWidth((Mathf.Abs(actualLine.lineRenderer.Points[1].x) + LineWidth) * 2);
        (actualLine.lineRenderer.gameObject.transform as RectTransform).SetHeight((Mathf.Abs(actualLine.lineRenderer.Points[1].y) + LineWidth) * 2);
        ScrollScaler.Instance.AutoScroll(position);
    }

    /// <summary>
    /// Matches lines that end at one of the action's inputs or start at one of its outputs.
    /// </summary>
    public List<KeyValuePair<string, LineObject>> GetLinesByActionId(string id)
    {
        return lines.Where(l => Controller.Instance.GetActionById(id).GetInputs().Contains(l.Value.endID) || Controller.Instance.GetActionById(id).GetOutputs().Contains(l.Value.startID)).ToList();
    }

    public Vector3 Divide(Vector3 x, Vector3 y)
    {
        return new Vector3(x[0] / y[0], x[1] / y[1], x[2] / y[2]);
    }

    public Vector3 Divide(float x, Vector3 y)
    {
        // Component-wise reciprocal when x is 1, e.g. a scale of (2,2,1) becomes (0.5,0.5,1).
        return new Vector3(x / y[0], x / y[1], x / y[2]);
    }

    public Vector3 Divide(Vector3 x, float y)
    {
        return new Vector3(x[0] / y, x[1] / y, x[2] / y);
    }
}

[System.Serializable]
public class LineObject
{
    public string id;

    public UILineRenderer lineRenderer;

    public string startID;
    public string endID;

    public RectTransform startRect;
    public RectTransform endRect;
}
