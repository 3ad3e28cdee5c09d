using UnityEngine;

namespace GILES
{
    public static class pb_ObjectUtility
    {
        /// <summary>
        /// Makes a new object under the parent, keeping the parent's local space.
        /// </summary>
        public static GameObject AddChild(GameObject parent)
        {
            GameObject go = new GameObject();
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Destroy while playing; in the editor's edit mode, where Destroy is not allowed, DestroyImmediate.
        /// </summary>
        public static void Destroy<T>(T obj) where T : Object
        {
            if (Application.isPlaying) Object.Destroy(obj); else Object.DestroyImmediate(obj);
        }
    }
}
