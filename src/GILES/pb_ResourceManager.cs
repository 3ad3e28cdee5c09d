using System.Collections.Generic;
using UnityEngine;

namespace GILES
{
    public static class pb_ResourceManager
    {
        /// <summary>
        /// The assets the build ships for the asset browser, under Resources/Prefabs.
        /// </summary>
        public static IEnumerable<T> LoadAll<T>() where T : Object
        {
            return Resources.LoadAll<T>("Prefabs");
        }
    }
}
