using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Drop target that writes the dropped asset's name into the InputField on this object.
/// </summary>
public class OnDraggedQuizPicture: MonoBehaviour
{
    private InputField _if;

    private void Start()
    {
        _if = GetComponent<InputField>();
    }

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        if (desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>())
        {
            // The name is read from a button on the item itself, while the image check looks in
            // its children too.
            _if.text = desc.item.GetComponent<GILES.Interface.pb_PrefabBrowserItemButton>().asset.name;
        }

        desc.permission = false;
    }
}
