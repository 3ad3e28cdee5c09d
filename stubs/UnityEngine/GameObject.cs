// Stand-in for the Unity engine: a scene object holding a Transform and components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        /// <summary>Every object in the loaded scenes, in creation order (prefab-like assets are not in it).</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true, keepOnLoad, registered;
        internal int sceneIndex;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (register) Register();
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfField;
        /// <summary>
        /// Only the activeSelf flags up the parent chain are read, so an object kept out of the
        /// scene can report true; Unity reports false for prefab assets.
        /// </summary>
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.keepOnLoad ? -1 : sceneIndex);

        /// <summary>Puts this tree into the scene and wakes it if active.</summary>
        internal void Register()
        {
            foreach (Transform t in transform.Walk())
            {
                t.gameObject.registered = true;
                t.gameObject.sceneIndex = SceneManager.active;
                all.Add(t.gameObject);
            }
            if (activeInHierarchy) ActivationChanged(true);
        }

        /// <summary>Takes this tree out of the scene (the host keeps it as an asset, as a prefab).</summary>
        internal void Unregister()
        {
            foreach (Transform t in transform.Walk())
            {
                t.gameObject.registered = false;
                all.Remove(t.gameObject);
            }
        }

        internal void ActivationChanged(bool active)
        {
            if (!registered) return;
            foreach (Component c in components.ToArray())
            {
                if (!(c is Behaviour b) || destroyed) continue;
                if (active) b.Activate();
                else
                {
                    b.Deactivate();
                    (b as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed) child.gameObject.ActivationChanged(active);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) ActivationChanged(!was);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) ActivationChanged(false);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && b.awoken) b.Message("OnDestroy");
                c.destroyed = true;
            }
            transform.parent?.children.Remove(transform);
            all.Remove(this);
            destroyed = true;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Component c = AddComponentRaw(componentType);
            if (c is Behaviour b && registered && activeInHierarchy) b.Activate();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (transform.GetType() == type) return transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.gameObject = this;
                transform.MoveTo(t);
                components[0] = t;
                return t;
            }
            var c = New(type);
            c.gameObject = this;
            components.Add(c);
            if (!(type.Namespace ?? "").StartsWith("UnityEngine")) FillSerialized(c);
            return c;
        }

        /// <summary>As the engine's serializer does, a script's serialized lists, arrays and [Serializable]
        /// objects are never null.</summary>
        static void FillSerialized(Component c)
        {
            foreach (var f in CopiedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) continue;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass && (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        /// <summary>A script with only constructors taking arguments is made without them, as the engine does; its
        /// bases' constructors still run.</summary>
        static Component New(Type type)
        {
            const System.Reflection.BindingFlags anyAccess = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type.GetConstructor(anyAccess, null, Type.EmptyTypes, null) != null) return (Component)Activator.CreateInstance(type, true);
            object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            Type b = type.BaseType;
            while (b.GetConstructor(anyAccess, null, Type.EmptyTypes, null) == null) b = b.BaseType;
            b.GetConstructor(anyAccess, null, Type.EmptyTypes, null).Invoke(c, null);
            return (Component)c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        IEnumerable<GameObject> Children(bool includeInactive) =>
            transform.Walk().Select(t => t.gameObject).Where(g => includeInactive || g.activeInHierarchy);
        IEnumerable<GameObject> Parents(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Children(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Children(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => Parents(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Parents(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) received |= c.Message(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored here, so no error is logged when nothing receives
            // the message; Unity logs one under RequireReceiver.
            foreach (GameObject g in Children(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // As in BroadcastMessage, options is ignored and no missing-receiver error is logged,
            // unlike Unity under RequireReceiver.
            foreach (GameObject g in Parents(false).ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in all.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.destroyed);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy && !g.destroyed).ToArray();
    }
}
