/*
 * Reacts to a drag-and-drop onto this cell by loading the dropped prefab item's asset into the
 * preview and showing its name.
 */
using GILES;
using GILES.Interface;
using UnityEngine;
using UnityEngine.UI;

public class ObjectDroppedEvent : MonoBehaviour {

    private float lastDropEvent = -5f;
    public Text NameText;

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        // Drops within one second of the last accepted one are ignored; the -5 start value lets
        // the first drop through.
        if (lastDropEvent + 1f > Time.time)
            return;

        lastDropEvent = Time.time;

        GetComponent<GameObjectPreview>().asset = desc.item.gameObject.GetComponent<pb_PrefabBrowserItemButton>().asset;
        NameText.text = desc.item.gameObject.GetComponent<pb_PrefabBrowserItemButton>().asset.name;
        if (GetComponent<GameObjectPreview>().enabled)
        {
            GetComponent<GameObjectPreview>().ReInitialize();
        }
        GetComponent<GameObjectPreview>().enabled = true;

        desc.permission = false;
    }
}
