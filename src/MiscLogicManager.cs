using System.Collections;
using GILES;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene-wide state: the mode the course runs in, the end-of-level event, and work that must
/// outlive the inspector panel that starts it.
/// </summary>
public class MiscLogicManager : pb_MonoBehaviourSingleton<MiscLogicManager>
{
    public enum CurrentMode { Exam, Edit, Optimization }

    public CurrentMode mode;

    /// <summary>
    /// Raised when the level ends.
    /// </summary>
    public UnityEvent OnEnded = new UnityEvent();

    /// <summary>
    /// Ends the offset editor: stores the attach point's pose, relative to the object, in the
    /// holder's left or right grip offset, removes the glove and brings the main canvas back. It
    /// runs here because clearing the selection removes the panel that called it.
    /// </summary>
    public void OffsetEditorHelper(Transform attachPoint, GameObject objectToGrab, OffsetHolder holder, Canvas canvas, Canvas offsetEditorCanvas, bool left)
    {
        StartCoroutine(SaveOffset(attachPoint, objectToGrab, holder, canvas, offsetEditorCanvas, left));
    }

    IEnumerator SaveOffset(Transform attachPoint, GameObject objectToGrab, OffsetHolder holder, Canvas canvas, Canvas offsetEditorCanvas, bool left)
    {
        attachPoint.SetParent(objectToGrab.transform, true);

        yield return null;

        if (left)
        {
            holder.LeftOffset = attachPoint.localPosition;
            holder.LeftRotation = attachPoint.localRotation.eulerAngles;
        }
        else
        {
            holder.Offset = attachPoint.localPosition;
            holder.Rotation = attachPoint.localRotation.eulerAngles;
        }

        // The glove is the attach point's child, so it goes with it.
        Destroy(attachPoint.gameObject);
        pb_Selection.Clear();

        canvas.enabled = true;
        offsetEditorCanvas.enabled = false;
    }
}
