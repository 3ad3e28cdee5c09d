// Stand-in for the Unity engine: assets loaded by path. The host registers them with Register; a path with
// nothing registered gives a blank placeholder of the asked type (missing art), as a named empty object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(), blanks = new Dictionary<string, Object>();

        /// <summary>The host's part: makes an asset loadable under a path. A GameObject leaves the scene and becomes
        /// a prefab-like asset (Instantiate copies it into the scene).</summary>
        public static void Register(string path, Object asset)
        {
            (asset as GameObject)?.Unregister();
            assets[path] = asset;
        }

        internal static void Reset()
        {
            assets.Clear();
            blanks.Clear();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object a) && systemTypeInstance.IsInstanceOfType(a)) return a;
            if (blanks.TryGetValue(path, out a) && systemTypeInstance.IsInstanceOfType(a)) return a;
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            Object blank;
            if (type == typeof(GameObject))
                blank = new GameObject(path.Split('/').Last(), false);
            else
            {
                var ctor = type.GetConstructors().Where(c => c.GetParameters().All(p => p.ParameterType == typeof(int))).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                try { blank = (Object)(ctor != null ? ctor.Invoke(ctor.GetParameters().Select(p => (object)1).ToArray()) : Activator.CreateInstance(type, true)); }
                catch (Exception) { return null; }
                blank.name = path.Split('/').Last();
            }
            return blanks[path] = blank;
        }

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(p => path == "" || p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/")).Select(p => p.Value).OfType<T>().ToArray();
    }
}
