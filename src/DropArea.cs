using UnityEngine;

/// <summary>
/// A collector slot's drop target: a node dropped here becomes a child of the slot, placed at
/// itemPosition.
/// </summary>
public class DropArea : MonoBehaviour
{
    public Vector3 itemPosition;

    public void Drop(MouseDragBehaviour item)
    {
        item.transform.SetParent(transform.parent, false);
        item.transform.localPosition = itemPosition;
        item.transform.localScale = Vector3.one;
    }
}
