using System.Collections.Generic;
using System.IO;
using System.Linq;
using GILES.Interface;
using GILES.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Root of the edited level: every level object is under it, the environment's objects under
    /// its "Environment" child. A saved level is a JSON array: the root's pb_SceneNode tree, then
    /// the course graph (the Controller).
    /// </summary>
    public class pb_Scene : pb_MonoBehaviourSingleton<pb_Scene>
    {
        /// <summary>
        /// The hierarchy panel finds the level by this name.
        /// </summary>
        private const string RootName = "Level Editor SceneGraph Root";
        private const string EnvironmentName = "Environment";

        public Callback onLevelLoaded;
        public Callback onLevelCleared;

        /// <summary>
        /// Name of the loaded level; its environment is "&lt;name&gt;.env" under StreamingAssets.
        /// </summary>
        public string currentLevelName = "";

        /// <summary>
        /// True while environment objects are being made, so their ids go to the environment's table.
        /// </summary>
        public bool IsLoadingEnvNow { get; private set; }

        /// <summary>
        /// True when the level now shown was loaded again by a replay.
        /// </summary>
        public bool IsReload { get; private set; }

        private bool editingEnvironment;
        private bool editingTools;

        protected override void Awake()
        {
            base.Awake();
            gameObject.name = RootName;
        }

        public static void AddOnLevelLoadedListener(Callback listener)
        {
            instance.onLevelLoaded += listener;
        }

        public static void AddOnLevelClearedListener(Callback listener)
        {
            instance.onLevelCleared += listener;
        }

        /// <summary>
        /// Writes the level: while the environment is edited only the environment, else the level
        /// without it, and the course graph.
        /// </summary>
        public static string SaveLevel()
        {
            pb_Scene scene = instance;
            Transform environment = scene.transform.Find(EnvironmentName);
            List<object> level = new List<object>();

            if (scene.editingEnvironment && environment != null)
            {
                level.Add(new pb_SceneNode(environment.gameObject));
            }
            else
            {
                pb_SceneNode root = new pb_SceneNode(scene.gameObject);
                root.children.RemoveAll(node => node.name == EnvironmentName);
                level.Add(root);

                if (Controller.Instance != null)
                    level.Add(Controller.Instance);
            }

            return JsonConvert.SerializeObject(level, Formatting.Indented, pb_Serialization.ConverterSettings);
        }

        /// <summary>
        /// Replaces the level with the saved one: its objects with their poses, components and
        /// fields, then its course graph; with loadEnvironment, the level's environment file too.
        /// </summary>
        public static void LoadLevel(string json, bool loadEnvironment)
        {
            instance.Load(json, loadEnvironment);
        }

        /// <summary>
        /// Removes every level object at once, so nothing of the old level is found afterwards.
        /// </summary>
        public void Clear()
        {
            foreach (Transform child in transform.Cast<Transform>().ToList())
                DestroyImmediate(child.gameObject);

            editingEnvironment = false;
            IsReload = false;

            if (onLevelCleared != null)
                onLevelCleared();
        }

        /// <summary>
        /// Switches between editing the level and editing its environment: the level's own
        /// objects are hidden while the environment is edited.
        /// </summary>
        public void EditEnvironmentToggle()
        {
            editingEnvironment = !editingEnvironment;

            foreach (Transform child in transform)
            {
                if (child.name != EnvironmentName)
                    child.gameObject.SetActive(!editingEnvironment);
            }
        }

        /// <summary>
        /// Shows the tools for placing them, or hides them again.
        /// </summary>
        public void EditToolsToggle(GameObject[] tools)
        {
            editingTools = !editingTools;

            foreach (GameObject tool in tools)
            {
                if (tool != null)
                    tool.SetActive(editingTools);
            }
        }

        public void ThisIsAReload()
        {
            IsReload = true;
        }

        private void Load(string json, bool loadEnvironment)
        {
            Clear();

            JToken level = JToken.Parse(json);
            JToken sceneToken = level is JArray array ? array[0] : level;
            JToken controllerToken = level is JArray list && list.Count > 1 ? list[1] : null;

            if (loadEnvironment)
            {
                string environmentJson = ReadEnvironmentFile();
                if (environmentJson != null)
                {
                    JToken environment = JToken.Parse(environmentJson);
                    BuildLevel(environment is JArray envArray ? envArray[0] : environment);
                }
            }

            BuildLevel(sceneToken);

            if (controllerToken != null && Controller.Instance != null)
                Controller.Instance.LoadJson(controllerToken.ToObject<Controller>(pb_Serialization.Serializer));

            if (onLevelLoaded != null)
                onLevelLoaded();
        }

        /// <summary>
        /// "&lt;currentLevelName&gt;.env" anywhere under StreamingAssets, else its environment.env.
        /// </summary>
        private string ReadEnvironmentFile()
        {
            string folder = Application.streamingAssetsPath;
            if (!Directory.Exists(folder))
                return null;

            string file = Directory.EnumerateFiles(folder, "*.env", SearchOption.AllDirectories)
                .FirstOrDefault(f => Path.GetFileName(f) == currentLevelName + ".env");

            if (file == null)
                file = Path.Combine(folder, "environment.env");

            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        /// <summary>
        /// Makes the saved root's children: an environment root's under the Environment object.
        /// </summary>
        private void BuildLevel(JToken rootToken)
        {
            pb_SceneNode root = rootToken.ToObject<pb_SceneNode>(pb_Serialization.Serializer);
            Transform parent = transform;

            IsLoadingEnvNow = root.name == EnvironmentName;
            if (IsLoadingEnvNow)
            {
                parent = transform.Find(EnvironmentName);
                if (parent == null)
                {
                    parent = new GameObject(EnvironmentName).transform;
                    parent.SetParent(transform, false);
                }
            }

            pb_PrefabBrowser browser = FindObjectOfType<pb_PrefabBrowser>();
            HashSet<Transform> claimed = new HashSet<Transform>();
            BuildChildren(root, rootToken, parent, false, browser, claimed);

            IsLoadingEnvNow = false;
        }

        private void BuildChildren(pb_SceneNode node, JToken token, Transform parent, bool fromAsset, pb_PrefabBrowser browser, HashSet<Transform> claimed)
        {
            if (node.children == null)
                return;

            JArray childTokens = token["children"] as JArray;
            for (int i = 0; i < node.children.Count; i++)
                Build(node.children[i], childTokens != null && i < childTokens.Count ? childTokens[i] : null, parent, fromAsset, browser, claimed);

            // Parts of an asset that the saved object no longer had were deleted in the editor.
            if (fromAsset)
            {
                foreach (Transform child in parent.Cast<Transform>().Where(c => !claimed.Contains(c)).ToList())
                    DestroyImmediate(child.gameObject);
            }
        }

        /// <summary>
        /// Makes one saved object: the part of its parent's asset with its name, else a copy of
        /// the asset browser's entry of that name, else an empty object; then puts back what was
        /// saved with it.
        /// </summary>
        private void Build(pb_SceneNode node, JToken token, Transform parent, bool parentFromAsset, pb_PrefabBrowser browser, HashSet<Transform> claimed)
        {
            GameObject go = null;
            bool fromAsset = false;

            if (parentFromAsset)
            {
                Transform part = parent.Cast<Transform>().FirstOrDefault(c => c.name == node.name && !claimed.Contains(c));
                if (part != null)
                {
                    go = part.gameObject;
                    fromAsset = true;
                }
            }

            if (go == null)
            {
                GameObject asset = browser != null ? browser.GetPrefabFromName(node.name) : null;
                fromAsset = asset != null;
                go = fromAsset ? Instantiate(asset) : new GameObject();
                go.transform.SetParent(parent, false);
            }

            claimed.Add(go.transform);
            go.name = node.name;
            go.SetActive(true);

            go.transform.localPosition = node.localPos;
            if (node.transform != null)
            {
                go.transform.localRotation = node.transform.rotation;
                go.transform.localScale = node.transform.scale;
            }

            ApplyFields(go, node, token);

            BuildChildren(node, token, go.transform, fromAsset, browser, claimed);
        }

        /// <summary>
        /// The inspector's saved changes go first, so the fields saved with the object win.
        /// </summary>
        private void ApplyFields(GameObject go, pb_SceneNode node, JToken token)
        {
            if (node.metadata != null)
            {
                node.metadata.componentDiff.ApplyPatch(go);
                GetOrAdd<pb_MetaDataComponent>(go).metadata = node.metadata;
            }

            if (!string.IsNullOrEmpty(node.hash))
            {
                HashHolder holder = go.GetComponent<HashHolder>();
                if (holder == null)
                    holder = go.AddComponent<HashHolder>();
                holder.oldLoadedHash = node.hash;
                holder.Hash = node.hash;
                HashingManager.instance.AddHash(node.hash);
            }

            if (!string.IsNullOrEmpty(node.rename))
                GetOrAdd<RenameObject>(go).NewName = node.rename;

            pb_Transform t = node.transform;
            if (t != null)
            {
                if (t.isStatic) GetOrAdd<StaticGO>(go);
                if (t.isTool) GetOrAdd<ToolGO>(go);
                if (t.isRestArea) GetOrAdd<RestArea>(go);

                OffsetHolder offsets = go.GetComponent<OffsetHolder>();
                if (offsets == null && (t.offset != Vector3.zero || t.rotoffset != Vector3.zero || t.leftoffset != Vector3.zero || t.leftrotoffset != Vector3.zero))
                    offsets = go.AddComponent<OffsetHolder>();
                if (offsets != null)
                {
                    offsets.Offset = t.offset;
                    offsets.Rotation = t.rotoffset;
                    offsets.LeftOffset = t.leftoffset;
                    offsets.LeftRotation = t.leftrotoffset;
                }
            }

            MeshCollider meshCollider = go.GetComponentInChildren<MeshCollider>();
            if (meshCollider != null && node.convex is bool convex)
                meshCollider.convex = convex;
            if (meshCollider != null && node.trigger is bool trigger)
                meshCollider.isTrigger = trigger;

            if (node.changedTexture != null)
                JsonConvert.PopulateObject(JsonConvert.SerializeObject(node.changedTexture), GetOrAdd<ChangedTextureHolder>(go));

            if (node.components != null)
            {
                foreach (pb_ISerializable saved in node.components.Where(c => c != null && c.type != null))
                {
                    Component component = go.GetComponent(saved.type);
                    if (component == null)
                        component = go.AddComponent(saved.type);
                    saved.ApplyProperties(component);
                }
            }

            if (token != null)
                ApplySavedPositioner(go, token);
        }

        /// <summary>
        /// The final pose and tolerances pb_SceneNode saves for an object with a Positioner, and a
        /// TargetHolder's index.
        /// </summary>
        private static void ApplySavedPositioner(GameObject go, JToken token)
        {
            JsonSerializer serializer = pb_Serialization.Serializer;

            Positioner positioner = go.GetComponent<Positioner>();
            if (positioner != null && token["finalpos"] != null)
            {
                positioner.ActiveInStage = token["stage"].ToObject<int>();
                positioner.FinalPosition = token["finalpos"].ToObject<Vector3>(serializer);
                positioner.FinalRotation = token["finalrot"].ToObject<Vector3>(serializer);
                positioner.FinalForward = token["finalfwd"].ToObject<Vector3>(serializer);
                positioner.FinalRight = token["finalrgt"].ToObject<Vector3>(serializer);
                positioner.FinalUp = token["final_up"].ToObject<Vector3>(serializer);
                positioner.TolerancePos = token["tolp"].ToObject<float>();
                positioner.ToleranceRot = token["tolr"].ToObject<float>();
            }

            TargetHolder targetHolder = go.GetComponent<TargetHolder>();
            if (targetHolder != null && token["holderIndex"] != null)
                targetHolder.targetIndex = token["holderIndex"].ToObject<int>();
        }

        private static T GetOrAdd<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            return component != null ? component : go.AddComponent<T>();
        }
    }
}
