/*
 * Shows a dropped item's texture in this object's RawImage, which RequireComponent guarantees, and
 * passes the item's asset name to the parent raw image inspector. The drop is denied either way.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
public class OnDraggedEventTexture : MonoBehaviour
{ 
    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        if(desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>()){
            GetComponent<UnityEngine.UI.RawImage>().texture = desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>().texture;
            GameObject asset = desc.item.GetComponentInChildren<GILES.Interface.pb_PrefabBrowserItemButton>().asset;
            GetComponentInParent<GILES.Interface.pb_RawImageInspector>().TextureChanged(asset.name);
        } 
        desc.permission = false;
    }
}
