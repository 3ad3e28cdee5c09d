using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// An asset browser entry: shows the asset's picture when it carries one, can be dragged onto
    /// the drop targets, and a click puts a copy of the asset into the level at the spawn point
    /// and selects it.
    /// </summary>
    [RequireComponent(typeof(DragAndDropItem))]
    public class pb_PrefabBrowserItemButton : Button
    {
        public GameObject asset;

        /// <summary>
        /// The file the asset was loaded from; empty when there is none.
        /// </summary>
        public string fullFilePath = "";

        /// <summary>
        /// Builds the entry; with showName it also gets a label with the asset's name (the
        /// browser adds its own name badge instead).
        /// </summary>
        public void Initialize(bool showName)
        {
            RawImage picture = asset.GetComponentInChildren<RawImage>(true);
            if (picture != null)
            {
                GameObject icon = new GameObject("Icon");
                icon.transform.SetParent(transform, false);
                icon.AddComponent<RawImage>().texture = picture.texture;
            }

            if (showName)
                pb_GUIUtility.CreateLabel(asset.name).transform.SetParent(transform, false);

            onClick.AddListener(Spawn);
        }

        private void Spawn()
        {
            GameObject go = Instantiate(asset, pb_Scene.instance.transform);
            go.name = asset.name;
            go.SetActive(true);

            GameObject spawnPoint = GameObject.Find("SpawnPoint");
            if (spawnPoint != null)
                go.transform.position = spawnPoint.transform.position;

            pb_Selection.SetSelection(go);
        }
    }
}
