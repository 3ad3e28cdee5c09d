/*
 * Deletes the prefab browser item this button sits in, after the user answers Yes in a
 * confirmation popup. ActualDelete removes every TagCloud tied to the same file, deletes the file
 * from disk and drops the asset from the browser. It then destroys the asset and the item's bar,
 * and reloads the browser.
 */
using GILES.Interface;
using NaughtyAttributes;
using System.IO;
using UnityEngine;


public class ResourceDeleter : MonoBehaviour
{
    [Button]
    public void Delete()
    {

        YesNoPopupManager.instance.ShowPopup("CONFIRM_DIALOG", "CONFIRM_DELETE");
        YesNoPopupManager.instance.InvokeOnYes(ActualDelete);
    }

    private void ActualDelete()
    {
        pb_PrefabBrowserItemButton itemButton = GetComponentInParent<pb_PrefabBrowserItemButton>();

        // Items with an empty path are left as they are.
        if (itemButton.fullFilePath != "")
        {
            TagCloud tagCloud = itemButton.asset.GetComponent<TagCloud>();
            if (tagCloud)
            {
                TagCloud[] clouds = UnityEngine.Object.FindObjectsOfType<TagCloud>(true);
                foreach (TagCloud cloud in clouds)
                {
                    if (cloud.filePath == tagCloud.filePath)
                    {
                        Destroy(cloud.gameObject);
                    }
                }
            }
            File.Delete(itemButton.fullFilePath);
            pb_PrefabBrowser.instance.DeleteAsset(itemButton.asset);
            Destroy(itemButton.asset);
            Destroy(transform.parent.gameObject); //Destroy entire bar that the button was associated with

            pb_PrefabBrowser.instance.ReloadAll();

        }
    }

}
