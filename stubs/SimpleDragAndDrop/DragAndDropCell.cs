// Stand-in for Simple Drag and Drop (outside package): a cell that holds at most one item (the
// first DragAndDropItem under it). A drop first sends a DropRequest whose receivers may
// refuse it through permission, then moves the item if allowed, then sends DropEventEnd. Each
// event goes as OnSimpleDragAndDropEvent to the cell's object and its parents.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragAndDropCell : MonoBehaviour, IDropHandler
{
    public enum CellType
    {
        Swap,
        DragOnly = 2
    }

    public enum TriggerType
    {
        DropRequest,
        DropEventEnd,
        ItemAdded,
        ItemWillBeDestroyed
    }

    public class DropEventDescriptor
    {
        public TriggerType triggerType;
        public DragAndDropCell sourceCell;
        public DragAndDropCell destinationCell;
        public DragAndDropItem item;
        public bool permission;
    }

    public CellType cellType = CellType.Swap;

    /// <summary>
    /// A source that keeps its item: a drop from it places a copy.
    /// </summary>
    public bool unlimitedSource;

    public Color empty = new Color();
    public Color full = new Color();
    public bool ignoreColor;

    /// <summary>
    /// The first item under the cell; an item on the cell's own object is not in it.
    /// </summary>
    public DragAndDropItem GetItem()
    {
        foreach (DragAndDropItem item in GetComponentsInChildren<DragAndDropItem>())
        {
            if (item.gameObject != gameObject)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The dropped item is the pointer's dragged object. Nothing happens for a drag-only cell or
    /// an object that is no item.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        DragAndDropItem item = eventData.pointerDrag ? eventData.pointerDrag.GetComponent<DragAndDropItem>() : null;
        if (!item || cellType == CellType.DragOnly)
        {
            return;
        }
        Transform holder = item.transform.parent;
        DragAndDropCell source = holder ? holder.GetComponentInParent<DragAndDropCell>() : null;
        DropEventDescriptor desc = new DropEventDescriptor
        {
            triggerType = TriggerType.DropRequest,
            sourceCell = source,
            destinationCell = this,
            item = item,
            permission = true
        };
        SendNotification(desc);
        bool permitted = desc.permission;
        if (permitted && source != this)
        {
            PlaceItem(item, source);
        }
        desc.triggerType = TriggerType.DropEventEnd;
        desc.permission = permitted;
        SendNotification(desc);
    }

    /// <summary>
    /// The item from another cell comes here, or a copy of it when that cell is an unlimited
    /// source. An item already here goes back to the source cell of a swap; else it is destroyed.
    /// </summary>
    private void PlaceItem(DragAndDropItem item, DragAndDropCell source)
    {
        DragAndDropItem current = GetItem();
        bool copy = source && source.unlimitedSource;
        if (copy)
        {
            item = Instantiate(item.gameObject).GetComponent<DragAndDropItem>();
        }
        if (current)
        {
            if (cellType == CellType.Swap && source && !copy)
            {
                current.transform.SetParent(source.transform, false);
                current.transform.localPosition = Vector3.zero;
            }
            else
            {
                RemoveItem();
            }
        }
        item.transform.SetParent(transform, false);
        item.transform.localPosition = Vector3.zero;
        UpdateBackgroundState();
        if (source)
        {
            source.UpdateBackgroundState();
        }
    }

    /// <summary>
    /// Puts the item in this cell in place of the one there, and sends ItemAdded.
    /// </summary>
    public void AddItem(DragAndDropItem newItem)
    {
        if (!newItem)
        {
            return;
        }
        RemoveItem();
        newItem.transform.SetParent(transform, false);
        newItem.transform.localPosition = Vector3.zero;
        UpdateBackgroundState();
        SendNotification(new DropEventDescriptor { triggerType = TriggerType.ItemAdded, sourceCell = this, destinationCell = this, item = newItem, permission = true });
    }

    /// <summary>
    /// Sends ItemWillBeDestroyed and destroys the item here, if any.
    /// </summary>
    public void RemoveItem()
    {
        DragAndDropItem item = GetItem();
        if (!item)
        {
            return;
        }
        SendNotification(new DropEventDescriptor { triggerType = TriggerType.ItemWillBeDestroyed, sourceCell = this, destinationCell = this, item = item, permission = true });
        item.transform.SetParent(null, false);
        Destroy(item.gameObject);
        UpdateBackgroundState();
    }

    private void SendNotification(DropEventDescriptor desc)
    {
        gameObject.SendMessageUpwards("OnSimpleDragAndDropEvent", desc, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The cell's image shows the full or the empty colour, unless colours are ignored.
    /// </summary>
    private void UpdateBackgroundState()
    {
        Image image = GetComponent<Image>();
        if (!ignoreColor && image)
        {
            image.color = GetItem() ? full : empty;
        }
    }
}
