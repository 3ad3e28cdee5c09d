/*
 * Fills this object's InputField, cached in Start, with the asset name of a dropped image item.
 * The drop is always denied.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnDraggedQuizPicture: MonoBehaviour
{
    private InputField inputField;

    private void Start()
    {
        inputField = GetComponent<InputField>();
    }

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        if (desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>())
        {
            inputField.text = desc.item.GetComponent<GILES.Interface.pb_PrefabBrowserItemButton>().asset.name;
        }

        desc.permission = false;
    }
}
