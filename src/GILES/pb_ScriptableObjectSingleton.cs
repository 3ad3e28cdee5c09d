using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Base of single-instance ScriptableObjects: `instance` makes the one object on first use.
    /// </summary>
    public class pb_ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                    _instance = CreateInstance<T>();

                return _instance;
            }
        }
    }
}
