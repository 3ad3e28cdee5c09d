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

        public static void Destroy<T>(T obj) where T : Object
        {
            Object.Destroy(obj);
        }
    }
}
