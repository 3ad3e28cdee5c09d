/*
 * Lets a dragged prefab browser item choose goods for the conveyor belt. With good set, the item's
 * asset becomes the belt's good spawn at once; otherwise it is held in cached until AddToBadSpawn
 * adds it to the bad list. The drop itself is always denied.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDraggedBelt : MonoBehaviour
{
    public bool good = true;
    public UnityEngine.UI.RawImage updateImage;

    private GameObject cached;

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        if (good)
        {
            GILES.pb_MonoBehaviourSingleton<ConveyorBeltManager>.instance.SpawnGood = desc.item.GetComponent<GILES.Interface.pb_PrefabBrowserItemButton>().asset;
        }else{
            cached = desc.item.GetComponent<GILES.Interface.pb_PrefabBrowserItemButton>().asset;    
        }
        // The preview texture is copied only when updateImage is assigned and the item has a
        // RawImage.
        if (updateImage && desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>())
        {
            updateImage.texture = desc.item.GetComponentInChildren<UnityEngine.UI.RawImage>().texture;
        }
        desc.permission = false;
    }


    public void AddToBadSpawn()
    {
        if(cached){
            GILES.pb_MonoBehaviourSingleton<ConveyorBeltManager>.instance.AddBad(cached);
        }
    }

    public void ClearList()
    {
        GILES.pb_MonoBehaviourSingleton<ConveyorBeltManager>.instance.ClearBad();
    }
}
