/*
 * Logs drag-and-drop events for the cells under this object and lets UI code fill or empty those
 * cells. The event handler finds the DummyControlUnit that owns the source cell and the one that
 * owns the destination cell, then writes one log line per trigger type. The two public methods
 * scan child cells in hierarchy order and act only on the first match.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyControlUnit : MonoBehaviour
{
   private void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
   {
      // Source and destination are the nearest DummyControlUnit at or above each cell, so the log
      // names the container rather than the cell.
      var source = desc.sourceCell.GetComponentInParent<DummyControlUnit>();
      var destination = desc.destinationCell.GetComponentInParent<DummyControlUnit>();

      switch(desc.triggerType)
      {
         case DragAndDropCell.TriggerType.DropRequest:
            Debug.Log("Request " + desc.item.name + " from " + source.name + " to " + destination.name);
            break;
         case DragAndDropCell.TriggerType.DropEventEnd:
            if(desc.permission)
               Debug.Log("Successful drop " + desc.item.name + " from " + source.name + " to " + destination.name);
            else
               Debug.Log("Denied drop " + desc.item.name + " from " + source.name + " to " + destination.name);
            break;
         case DragAndDropCell.TriggerType.ItemAdded:
            Debug.Log("Item " + desc.item.name + " added into " + destination.name);
            break;
         case DragAndDropCell.TriggerType.ItemWillBeDestroyed:
            Debug.Log("Item " + desc.item.name + " will be destroyed from " + source.name);
            break;
         default:
            Debug.Log("Unknown drag and drop event");
            break;
      }
   }

   public void AddItemInFreeCell(DragAndDropItem item)
   {
      var cells = GetComponentsInChildren<DragAndDropCell>();
      foreach(var cell in cells)
      {
         // A cell is free when GetItem returns null; a clone of the given item goes into it, and
         // nothing happens if every cell is full.
         if(cell != null && cell.GetItem() == null)
         {
            cell.AddItem(Instantiate(item.gameObject).GetComponent<DragAndDropItem>());
            return;
         }
      }
   }

   public void RemoveFirstItem()
   {
      var cells = GetComponentsInChildren<DragAndDropCell>();
      foreach(var cell in cells)
      {
         // Only the first occupied cell is emptied; with no occupied cells the call does nothing.
         if(cell != null && cell.GetItem() != null)
         {
            cell.RemoveItem();
            return;
         }
      }
   }
}
