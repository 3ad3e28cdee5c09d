/*
 * Sets the panorama from a dropped browser item: the item's asset name picks a full-resolution
 * texture from GlobalTextureHolder, and the texture and the name both go to PanoramaManager. The
 * drop is always denied.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDraggedEvent : MonoBehaviour
{
    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        if (desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>())
        {
            string assetName = desc.item.GetComponentInChildren<GILES.Interface.pb_PrefabBrowserItemButton>().asset.name;

            GILES.pb_MonoBehaviourSingleton<PanoramaManager>.instance.SetTexture(GlobalTextureHolder.instance.GetFullRes(assetName));
            GILES.pb_MonoBehaviourSingleton<PanoramaManager>.instance.SetTextureName(assetName);
        }
        desc.permission = false;
    }
}
