// Stand-in for the Unity engine: scenes. The scenes are not written; the host registers a builder for each
// (EngineLoop.RegisterScene) and a load runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined here; Unity also has Additive, which loads a scene alongside the ones
    /// already open.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly int index;
        internal Scene(int index) { this.index = index; }

        public int buildIndex => index;
        public string name => index == -1 ? "DontDestroyOnLoad" : SceneManager.builders.TryGetValue(index, out var b) ? b.name : "";
        public GameObject[] GetRootGameObjects()
        {
            Scene s = this;
            return GameObject.all.Where(g => g.transform.parent == null && g.scene == s).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.index == b.index;
        public static bool operator !=(Scene a, Scene b) => a.index != b.index;
        public override bool Equals(object other) => other is Scene s && s.index == index;
        public override int GetHashCode() => index;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, (string name, Action build)> builders = new Dictionary<int, (string, Action)>();
        internal static int active;
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(active);

        static int IndexOf(string name) => builders.Where(b => b.Value.name == name).Select(b => b.Key).DefaultIfEmpty(-2).First();

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single, sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode, sceneName);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex, mode, "build index " + sceneBuildIndex);

        static bool Known(int index, string label)
        {
            if (builders.ContainsKey(index)) return true;
            Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        static void LoadScene(int index, LoadSceneMode mode, string label)
        {
            if (!Known(index, label)) return;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in GameObject.all.ToArray())
                    if (g.transform.parent == null && !g.keepOnLoad) g.DestroyNow();
                active = index;
            }
            try
            {
                // The scene's builder runs inside this call, so its objects already exist when
                // LoadScene returns; in Unity, a LoadScene call completes only in the next frame.
                builders[index].build?.Invoke();
                sceneLoaded?.Invoke(new Scene(index), mode);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(IndexOf(sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode, "build index " + sceneBuildIndex);

        static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string label)
        {
            if (!Known(index, label)) return null;
            var op = new AsyncOperation();
            pending.Add((index, mode, op));
            return op;
        }

        /// <summary>Called once a frame by EngineLoop: finishes the asynchronous loads started before.</summary>
        internal static void RunPending()
        {
            foreach (var p in pending.ToArray())
            {
                pending.Remove(p);
                LoadScene(p.index, p.mode, "");
                p.op.SetDone();
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            active = 0;
            sceneLoaded = null;
        }
    }
}
