using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds slots to a collector node: one step slot and its object slot, linked both ways through
/// their ReferenceSavers. The node widens by slotWidth each time; OriginalSize keeps its full
/// size. Count and textfield show the number of steps while the node is collapsed.
/// </summary>
public class AddItems : MonoBehaviour
{
    public CollectorAction collector;
    public GameObject actionSlotPrefab;
    public GameObject gameObjectSlotPrefab;
    public float slotWidth = 200f;
    public GameObject Count;
    public Text textfield;
    public Vector2 OriginalSize;

    public void _AddButton()
    {
        GameObject slot = Instantiate(actionSlotPrefab, collector.ActionSlot.transform);
        GameObject objectSlot = Instantiate(gameObjectSlotPrefab, collector.GameObjectSlot.transform);
        ReferenceSaver reference = slot.GetComponent<ReferenceSaver>();
        if (!reference)
        {
            reference = slot.AddComponent<ReferenceSaver>();
        }
        reference.Reference = objectSlot;
        // The object slot points back, as a node dropped there marks the step slot's extend button.
        objectSlot.AddComponent<ReferenceSaver>().Reference = slot;

        RectTransform rt = collector.transform as RectTransform;
        rt.sizeDelta += new Vector2(slotWidth, 0);
        OriginalSize = rt.sizeDelta;
    }
}
