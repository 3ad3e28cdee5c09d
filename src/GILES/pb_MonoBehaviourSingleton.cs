using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Base of the editor's single-instance components: `instance` finds the one component in the
    /// scene, or makes it on a new object when there is none.
    /// </summary>
    public class pb_MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();

                    if (_instance == null)
                        _instance = new GameObject(typeof(T).Name + " Singleton").AddComponent<T>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Registers this component as the instance.
        /// </summary>
        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }
}
