using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// A collector slot's drop target: a node dropped here becomes a child of the slot, placed at
/// itemPosition; its links go with it and are hidden there.
/// </summary>
public class DropArea : MonoBehaviour
{
    public Vector3 itemPosition;

    public void Drop(MouseDragBehaviour item)
    {
        foreach (string link in Controller.Instance.GetOutputConnectionsToObject(item.name))
        {
            Transform line = item.transform.parent.Find(link);
            line.SetParent(transform.parent, false);
            line.GetComponent<UILineRenderer>().enabled = false;
        }
        item.transform.SetParent(transform.parent, false);
        item.transform.localPosition = itemPosition;
        item.transform.localScale = Vector3.one;
    }
}
