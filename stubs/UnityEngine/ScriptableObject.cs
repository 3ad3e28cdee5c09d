// Stand-in for the Unity engine: data objects that live outside the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> all = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Init();
            return so;
        }

        internal void Init()
        {
            all.Add(this);
            Call("Awake");
            Call("OnEnable");
        }

        void Call(string message)
        {
            try { Component.FindMethod(GetType(), message)?.Invoke(this, null); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            destroyed = true;
            all.Remove(this);
            // Only OnDestroy runs here; Unity calls OnDisable on a destroyed ScriptableObject
            // before OnDestroy.
            Call("OnDestroy");
        }
    }
}
