/*
 * Builds and filters an in-game asset browser: GameObjects are kept in local and global
 * dictionaries, each mapped to a LoadPanel category, and every entry gets a
 * pb_PrefabBrowserItemButton under the container GameObject for its category. Start seeds entries
 * from pb_ResourceManager and hands a list of StreamingAssets paths to
 * FileDragAndDrop.ThreadedLoad. Loaded files return through AddGameObject, which records them in
 * the upload dictionaries and the matching path lists that survive every rebuild. Update waits
 * until LoadingManager reports no loading and then runs ReloadAll once, which clears the
 * containers and rebuilds both groups through ReloadAllInOne. SearchFilter then shows or hides the
 * existing buttons by name, tag cloud and the local and global toggles, and RefreshPanel toggles
 * the browser's children across two frames.
 */
using GILES.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using NaughtyAttributes;
using UnityEngine.UI;
using System;
using System.Text;
using TMPro;

namespace GILES.Interface
{
    /*
    Controller for the pb_PrefabBrowser inside pb_PrefabBrowser.prefab, which in turn
    appears inside the left panel of the Settings panel.

    The pb_PrefabBrowser gameobject itself sits on the "Prefab Browser" gameobject, which
    uses a GridLayoutGroup to coordinate the children buttons.

    This class load prefabs from Resources.dll and from the data path, and then adds
    a pb_PrefabBrowserItemButton on each prefab found.

    Then, when the user presses the "upload" option inside the left panel, the fileuploader
    uses a different pb_PrefabBrowser.AddGameObject to add the new prefab to the "uploadedModels"
    dictionary, which is reloaded from time to time.
     */

    public class pb_PrefabBrowser : MonoBehaviour
    {

        /// <summary>
        /// Category that picks the container a button is placed under; None, and any value the
        /// switches do not list, goes to the Unknown container.
        /// </summary>
        public enum LoadPanel : byte { None,Models,Videos,Pictures,Sounds,Helps,Scripts }

        /// <summary>
        /// Read by ReloadAllInOne to decide whether global buttons are built at all, and by
        /// SearchFilter to hide buttons that IsLocal reports as global.
        /// </summary>
        bool showGlobals = true;
        /// <summary>
        /// Local counterpart of showGlobals, read in the same two places.
        /// </summary>
        bool showLocals = true;
        /// <summary>
        /// Holds the filter already lower-cased, so ToggleGlobals and ToggleLocals can apply the
        /// same search again.
        /// </summary>
        private string lastSearchValue = "";

        /// <summary>
        /// Set by Awake, or found or created lazily by the instance getter.
        /// </summary>
        private static pb_PrefabBrowser _instance;

        /// <summary>
        /// Local entries: bundle assets and local uploads. Every rebuild clears this dictionary and
        /// fills it again, and keys are objects, so two different objects with the same name can
        /// both be present unless AddGameObject's name check stops them.
        /// </summary>
        internal readonly Dictionary<GameObject, LoadPanel> prefabs = new Dictionary<GameObject, LoadPanel>();
        /// <summary>
        /// Global entries: resource prefabs and global uploads. It is cleared and refilled on each
        /// rebuild, like prefabs.
        /// </summary>
        private readonly Dictionary<GameObject, LoadPanel> globalPrefabs = new Dictionary<GameObject, LoadPanel>();
        /// <summary>
        /// Local uploads kept across rebuilds; each rebuild copies them back into prefabs. Key
        /// positions are matched to filePaths by index when a button's fullFilePath is looked up.
        /// </summary>
        private readonly Dictionary<GameObject, LoadPanel> uploadedModels = new Dictionary<GameObject, LoadPanel>();
        /// <summary>
        /// Global uploads kept across rebuilds and copied into globalPrefabs; positions are matched
        /// to globalFilePaths.
        /// </summary>
        private readonly Dictionary<GameObject, LoadPanel> globalUploadedModels = new Dictionary<GameObject, LoadPanel>();
        /// <summary>
        /// File paths for local uploads, in the order AddGameObject received them: the n-th path
        /// belongs to the n-th entry of uploadedModels. Entries without an upload have no path.
        /// </summary>
        private readonly List<string> filePaths = new List<string>();
        /// <summary>
        /// Same positional rule as filePaths, but for globalUploadedModels.
        /// </summary>
        private readonly List<string> globalFilePaths = new List<string>();
        /// <summary>
        /// Every bundle passed to AddBundle; each rebuild reloads its GameObjects into prefabs, and
        /// OnDestroy unloads them all.
        /// </summary>
        private readonly List<AssetBundle> assetBundles = new List<AssetBundle>();

        /// <summary>
        /// Category containers for buttons. Unknown takes LoadPanel.None. Helps may hold a child
        /// named AddNewPOI, which the clearing and filtering code leaves alone.
        /// </summary>
        [Header ("Local")]
        public GameObject Models;
        public GameObject Videos;
        public GameObject Pictures;
        public GameObject Sounds;
        public GameObject Helps;
        public GameObject Unknown;
        public GameObject Scripts;
        /// <summary>
        /// Global containers. In this class they are only read by SearchFilter, and only when
        /// GModels is set; the rebuild methods place global entries in the local containers and
        /// mark them with the global badge.
        /// </summary>
        [Header("Global")]
        public GameObject GModels;
        public GameObject GVideos;
        public GameObject GPictures;
        public GameObject GSounds;
        public GameObject GHelps;
        public GameObject GUnknown;
        public GameObject GScripts;
        [Header("Others")]
        public bool isGlobalNow;
        /// <summary>
        /// Returned by GetPrefabFromName for the name POI when no dictionary entry matches.
        /// </summary>
        public GameObject POIPrefab;
        /// <summary>
        /// Instantiated as a child of every button built in this class, with no null check.
        /// </summary>
        public GameObject PrefabBrowserDeleteButton;
        /// <summary>
        /// Optional badge: added under global entries during rebuilds, and under every button in
        /// Start.
        /// </summary>
        public GameObject PrefabGlobalFileBadge;
        /// <summary>
        /// Optional badge whose first Text child shows the upper-cased name without its extension;
        /// textFormatting then adds the extension on a second line.
        /// </summary>
        public GameObject PrefabFileNameBadge;
        public Scrollbar scrollbar;

        /// <summary>
        /// Lazy lookup: if no instance is cached, the first one found in the scene is kept and any
        /// others are destroyed; if none exists, a new GameObject is created to carry one.
        /// </summary>
        public static pb_PrefabBrowser instance
        {
            get
            {
                if (_instance == null)
                {
                    pb_PrefabBrowser[] instances = FindObjectsOfType<pb_PrefabBrowser>();

                    if (instances != null && instances.Length > 0)
                    {
                        _instance = instances[0];

                        // Starts at 1 so instances[0], the kept one, survives.
                        for (int i = 1; i < instances.Length; i++)
                            pb_ObjectUtility.Destroy(instances[i]);
                    }
                    else
                    {
                        // A browser created here has no container references, so Start and
                        // ReloadAll return at once on the Models null check.
                        _instance = new GameObject("PrefabBrowser Singleton").AddComponent<pb_PrefabBrowser>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Overwrites any cached instance, so the browser that ran Awake most recently is the one
        /// the getter returns.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Only filters buttons that already exist again; a group that was not built because its
        /// flag was off gets buttons only at the next ReloadAllInOne.
        /// </summary>
        public void ToggleGlobals()
        {
            showGlobals = !showGlobals;
            SearchFilter(lastSearchValue);
        }

        public void ToggleLocals()
        {
            showLocals = !showLocals;
            SearchFilter(lastSearchValue);
        }

        /// <summary>
        /// Without a Models container nothing is done, not even the file loading at the end.
        /// Otherwise buttons are built for the resource prefabs, and the set of files to load is
        /// picked by whether a StartStageOnLoad exists and lists files.
        /// </summary>
        void Start()
        {
            if (Models == null)
                return;

            /*  Add prefabs from Resources.dll  */

            IEnumerable<GameObject> loaded = pb_ResourceManager.LoadAll<GameObject>();

            // Entries added here carry LoadPanel.None, so the switch below places them in the
            // Unknown container.
            foreach (GameObject go in loaded)
                prefabs.Add(go, LoadPanel.None);

            /*  Add prefabs from filesystem  */

            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in prefabs)
            {
                GameObject buttonGo = null;

                // Maps the category to its container; the default case covers None.
                switch (keyPair.Value)
                {
                    case LoadPanel.Models:
                        buttonGo = pb_ObjectUtility.AddChild(Models);
                        break;

                    case LoadPanel.Videos:
                        buttonGo = pb_ObjectUtility.AddChild(Videos);
                        break;

                    case LoadPanel.Pictures:
                        buttonGo = pb_ObjectUtility.AddChild(Pictures);
                        break;

                    case LoadPanel.Sounds:
                        buttonGo = pb_ObjectUtility.AddChild(Sounds);
                        break;

                    case LoadPanel.Helps:
                        buttonGo = pb_ObjectUtility.AddChild(Helps);
                        break;

                    case LoadPanel.Scripts:
                        buttonGo = pb_ObjectUtility.AddChild(Scripts);
                        break;

                    default:
                        buttonGo = pb_ObjectUtility.AddChild(Unknown);
                        break;
                }

                // The asset is set before Initialize(false), and every click rebuilds the
                // hierarchy inspector.
                pb_PrefabBrowserItemButton button = buttonGo.AddComponent<pb_PrefabBrowserItemButton>();
                button.asset = keyPair.Key;
                button.Initialize(false);
                button.onClick.AddListener(pb_Hierarchy.instance.RebuildInspector);
                Instantiate(PrefabBrowserDeleteButton, button.transform);

                // In Start the global badge goes on every button when the prefab is set, whereas
                // the rebuilds add it only to global entries.
                if (PrefabGlobalFileBadge)
                {
                    Instantiate(PrefabGlobalFileBadge, button.transform);
                }

                if (PrefabFileNameBadge)
                {
                    // Example: an asset named tree.fbx becomes TREE here, and textFormatting adds
                    // .FBX below it; a name a.b.c gives A.B, since only the last extension is
                    // removed.
                    GameObject badge = Instantiate(PrefabFileNameBadge, button.transform);
                    /*  Replace last extension and last dot.  */
                    badge.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(keyPair.Key.name.ToUpper());
                    textFormatting(button,badge.GetComponentInChildren<Text>(), keyPair.Key.name);
                }

                // The Mask is added after all children exist, so badges and labels are clipped to
                // the button.
                buttonGo.AddComponent<Mask>();
            }

            // If a StartStageOnLoad exists, its file list decides what is loaded; otherwise the
            // whole top level of StreamingAssets is passed.
            StartStageOnLoad ssol = FindObjectOfType<StartStageOnLoad>();

            if (ssol)
            {
                if(ssol.filesToLoad != null)
                {
                    // Order of the final list: environment files, then the requested files, then
                    // the .lua files; Distinct drops later duplicates and keeps the first
                    // position.
                    List<string> outputList = GetFilesFullPath(ssol.filesToLoad.ToArray(),SearchOption.AllDirectories);
                    List<string> outputList2 = GetFilesFullPath(GetEnvFiles(ssol.levelName).ToArray(),SearchOption.AllDirectories);
                    // GetFiles with a pattern and no SearchOption searches only the top level of
                    // StreamingAssets, so .lua files in subfolders are not picked up here.
                    List<string> outputList3 = Directory.GetFiles(Application.streamingAssetsPath,"*.lua").ToList(); 
                    // fullList is the same list object as outputList2; the AddRange calls extend
                    // it in place.
                    List<string> fullList = outputList2;
                    fullList.AddRange(outputList);
                    fullList.AddRange(outputList3);
                    StartCoroutine(FindObjectOfType<FileDragAndDrop>().ThreadedLoad(fullList.Distinct<string>().ToList(), false));
                }
                else
                {
                    // Top-level files and top-level directories are both passed, so ThreadedLoad
                    // receives directory paths as well as file paths.
                    IEnumerable<string> fullList = Directory.GetFiles(Application.streamingAssetsPath).ToList().Concat(Directory.GetDirectories(Application.streamingAssetsPath).ToList());
                    StartCoroutine(FindObjectOfType<FileDragAndDrop>().ThreadedLoad(fullList.ToList(), false));
                }

                
            } 
            else
            {
                // Same input as the branch above when no StartStageOnLoad is in the scene.
                IEnumerable<string> fullList = Directory.GetFiles(Application.streamingAssetsPath).ToList().Concat(Directory.GetDirectories(Application.streamingAssetsPath).ToList());
                StartCoroutine(FindObjectOfType<FileDragAndDrop>().ThreadedLoad(fullList.ToList(), false));
            }
        }

        /// <summary>
        /// Repeats Start's file-list branch on demand; it skips the Models check and needs a
        /// non-null filesToLoad, because ToArray is called on it directly.
        /// </summary>
        public void LoadJsonsFile(StartStageOnLoad ssol)
        {
            List<string> outputList = GetFilesFullPath(ssol.filesToLoad.ToArray(),SearchOption.AllDirectories);
            List<string> outputList2 = GetFilesFullPath(GetEnvFiles(ssol.levelName).ToArray(),SearchOption.AllDirectories);
            List<string> outputList3 = Directory.GetFiles(Application.streamingAssetsPath,"*.lua").ToList();
            List<string> fullList = outputList2;
            fullList.AddRange(outputList);
            fullList.AddRange(outputList3);
            StartCoroutine(FindObjectOfType<FileDragAndDrop>().ThreadedLoad(fullList.Distinct<string>().ToList(), false));
        }

        /// <summary>
        /// Looks for &lt;level&gt;.env anywhere under StreamingAssets and falls back to a top-level
        /// environment.env; it parses whichever is found and returns the file names
        /// Macro.GetAllPossibleFileName collects from it.
        /// </summary>
        private List<string> GetEnvFiles(string currentLevelName)
        {
            List<string> fileNames = new List<string>();

            // Example: for level Lab the match is a file whose name equals Lab.env exactly; string
            // == is case-sensitive, so lab.env would not match, and with several hits the first
            // one enumerated wins.
            FileInfo fileInfo = new DirectoryInfo(Application.streamingAssetsPath).EnumerateFiles("*.env", SearchOption.AllDirectories).ToList().FirstOrDefault(x => x.Name == currentLevelName + ".env");

            string f = Path.Combine(Application.streamingAssetsPath, "environment.env");
            string text = "";

            if (File.Exists(f) || fileInfo != null)
            {
                // When either file exists, any active GameObject named Environment is destroyed
                // before the new environment is read; Destroy takes effect at the end of the
                // frame.
                GameObject go = GameObject.Find("Environment");
                if (go)
                {
                    Destroy(go);
                }
                if (fileInfo != null)
                {
                    text = File.ReadAllText(fileInfo.FullName);
                }
                else
                {
                    text = File.ReadAllText(f);
                }
            }

            // No file, or an empty file, returns an empty list without parsing.
            if (string.IsNullOrEmpty(text))
                return fileNames;

            // Keeps the text up to and including the index FindClosingBracketIndex returns,
            // removes the first character, and deserializes the rest as a pb_SceneNode with the
            // project's converter settings.
            pb_SceneNode items = JsonConvert.DeserializeObject<pb_SceneNode>(text.Remove(Macro.FindClosingBracketIndex(text, '{', '}') + 1).Remove(0, 1), pb_Serialization.ConverterSettings);

            Macro.GetAllPossibleFileName(items, ref fileNames);

            return fileNames;
        }

        /// <summary>
        /// Returns every file under StreamingAssets whose full path ends with any of the given
        /// names. Output order follows the directory enumeration, not the order of files.
        /// </summary>
        private List<string> GetFilesFullPath(string[] files, SearchOption searchOption = SearchOption.AllDirectories)
        {
            List<string> outputList = new List<string>();

            List<string> filesPath = Directory.EnumerateFiles(Application.streamingAssetsPath, "*", searchOption).ToList();

            foreach (string file in filesPath)
            {
                foreach (string fileName in files)
                {
                    // Plain suffix test: tree.fbx matches Models/tree.fbx and also
                    // Models/bigtree.fbx. The break adds each path at most once, even when several
                    // names match.
                    if (file.EndsWith(fileName))
                    {
                        outputList.Add(file);
                        break;
                    }
                }
            }

            return outputList;
        }

        /// <summary>
        /// Unload(true) also unloads the objects loaded from each bundle, so bundle GameObjects
        /// still held in prefabs become destroyed objects.
        /// </summary>
        void OnDestroy()
        {
            foreach (AssetBundle ab in assetBundles)
                ab.Unload(true);
        }

        /// <summary>
        /// Starts true and nothing in this class sets it again, so Update triggers exactly one
        /// ReloadAll, after the first period with no loading.
        /// </summary>
        bool reloadPending = true;

        void Update()
        {
            if (!reloadPending)
            {
                return;
            }

            // Waits while either loading flag is set, so the first rebuild sees the files
            // ThreadedLoad has added.
            if (LoadingManager.instance.MainLoading || LoadingManager.instance.isLoading)
            {
                return;
            }

            reloadPending = false;
            ReloadAll();
        }

        /// <summary>
        /// Removes the asset and its path only from the local upload list. The button and the
        /// prefabs entry stay until the next reload, which then drops it.
        /// </summary>
        public void DeleteAsset(GameObject asset)
        {
            // Example: uploads A, B, C with paths pA, pB, pC. Deleting B finds index 1 in the old
            // key order, removes pB, and refills the dictionary with A and C, leaving filePaths as
            // pA, pC.
            if (uploadedModels.ContainsKey(asset))
            {
                // The list is refilled, so later uploads stay in step with filePaths.
                var kept = uploadedModels.Where(kv => kv.Key != asset).ToList();
                // The index is taken before Clear, while the key order still matches filePaths.
                filePaths.RemoveAt(uploadedModels.Keys.ToList().IndexOf(asset));
                uploadedModels.Clear();
                foreach (var kv in kept) uploadedModels.Add(kv.Key, kv.Value);
                Debug.Log("Remove successful!");
            }
            else
            {
                // An asset that is not a local upload only logs an error; globals cannot be
                // removed here.
                Debug.LogError("Asset does not exists in the uploadedModels dictionary!");
            }
        }

        /// <summary>
		/// Clears the panel and rebuilds it from the loaded and uploaded prefabs.
		/// </summary>
		public void ReloadAll()
        {
            // Same guard as Start: a browser without containers never rebuilds.
            if (Models == null)
            {
                return;
            }

            StartCoroutine(ReloadWork());
        }

        IEnumerator ReloadWork()
        {
            // The rebuild runs at the end of the current frame rather than immediately when
            // ReloadAll is called.
            yield return new WaitForEndOfFrame();
            ReloadAllInOne();
            // Destroy calls made in ClearPanel complete at the end of the frame, so after this
            // yield the old buttons are gone when the panel is refreshed a second time.
            yield return null;
            PanelActuator.instance?.RefreshPanel();
        }
        /// <summary>
        /// Clears the local or global entries of the panel and rebuilds them from the loaded and uploaded prefabs.
        /// </summary>
        [Button]
        public void Reload(bool global = false)
        {
            // Only the dictionary that matches the flag is cleared. Resource prefabs are always
            // put in globalPrefabs and bundle assets in prefabs, so in the other case they replace
            // their own entries.
            if (global)
            {
                // With global true, prefabs keeps its entries, and DestroyButtons(false) below
                // keeps the buttons whose asset is still a key there.
                globalPrefabs.Clear();
            }
            else
            {
                // With global false, ClearPanel below destroys every button except AddNewPOI,
                // global ones included, but only the local entries get new buttons.
                prefabs.Clear();
            }

            ClearPanel(global);

            // Indexer assignment instead of Add, so resource prefabs already present from an
            // earlier pass overwrite their entries instead of throwing.
            IEnumerable<GameObject> loaded = pb_ResourceManager.LoadAll<GameObject>();

            foreach (GameObject go in loaded)
                globalPrefabs[go] = LoadPanel.None;

            foreach (AssetBundle ab in assetBundles)
            {
                IEnumerable<GameObject> assets = ab.LoadAllAssets<GameObject>();

                // Bundle assets go into prefabs in both cases, always with LoadPanel.None, so they
                // land in Unknown.
                foreach (GameObject go in assets)
                    prefabs[go] = LoadPanel.None;
            }

            /*  Add prefabs from the upload  */
            if (global)
            {
                foreach (KeyValuePair<GameObject, LoadPanel> keyPair in globalUploadedModels)
                    globalPrefabs.Add(keyPair.Key, keyPair.Value);
            }
            else
            {
                foreach (KeyValuePair<GameObject, LoadPanel> keyPair in uploadedModels)
                    prefabs.Add(keyPair.Key, keyPair.Value);
            }

            // iteration counts the entries that produce a button; null keys are skipped.
            int iteration = 0;
            /*  Add prefabs from filesystem  */
            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in global ? globalPrefabs : prefabs)
            {
                // Unity's == treats destroyed objects as null, so uploads destroyed since they
                // were added are skipped, not turned into buttons.
                if (keyPair.Key == null)
                    continue;

                GameObject buttonGo = null;

                switch (keyPair.Value)
                {
                    case LoadPanel.Models:
                        // Both branches of each case use the same local container, so global
                        // entries share containers with local ones.
                        buttonGo = global ? pb_ObjectUtility.AddChild(Models) : pb_ObjectUtility.AddChild(Models);
                        break;

                    case LoadPanel.Videos:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Videos) : pb_ObjectUtility.AddChild(Videos);
                        break;

                    case LoadPanel.Pictures:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Pictures) : pb_ObjectUtility.AddChild(Pictures);
                        break;

                    case LoadPanel.Sounds:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Sounds) : pb_ObjectUtility.AddChild(Sounds);
                        break;

                    case LoadPanel.Helps:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Helps) : pb_ObjectUtility.AddChild(Helps);
                        break;

                    case LoadPanel.Scripts:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Scripts) : pb_ObjectUtility.AddChild(Scripts);
                        break;

                    default:
                        buttonGo = global ? pb_ObjectUtility.AddChild(Unknown) : pb_ObjectUtility.AddChild(Unknown);
                        break;
                }

                pb_PrefabBrowserItemButton button = buttonGo.AddComponent<pb_PrefabBrowserItemButton>();
                button.asset = keyPair.Key;
                if (global)
                {
                    // Example: globalUploadedModels keys X, Y and globalFilePaths a, b; Y gives
                    // index 1 and path b, while a resource prefab gives -1 and an empty path.
                    button.fullFilePath = globalUploadedModels.Keys.ToList().IndexOf(keyPair.Key) is int g && g >= 0 ? globalFilePaths[g] : "";
                }
                else
                {
                    button.fullFilePath = uploadedModels.Keys.ToList().IndexOf(keyPair.Key) is int l && l >= 0 ? filePaths[l] : "";
                }

                button.Initialize(false);
                button.onClick.AddListener(pb_Hierarchy.instance.RebuildInspector);
                Instantiate(PrefabBrowserDeleteButton, button.transform);

                // The badge marks global buttons; in this method only the global pass adds it.
                if (global && PrefabGlobalFileBadge)
                {
                    Instantiate(PrefabGlobalFileBadge, button.transform);
                }

                if (PrefabFileNameBadge)
                {
                    GameObject badge = Instantiate(PrefabFileNameBadge, button.transform);
                    /*  Replace last extension and last dot.  */
                    badge.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(keyPair.Key.name.ToUpper());
                    textFormatting(button, badge.GetComponentInChildren<Text>(), keyPair.Key.name);
                }

                buttonGo.AddComponent<Mask>();
                iteration++;
            }
        }

        /// <summary>
        /// Lays out the file-name label: the name line is set to 14 pt and moved to x = 30, four
        /// units lower, and a new 12 pt Text child below it shows the upper-cased extension.
        /// Example: tree.fbx shows TREE with .FBX beneath.
        /// </summary>
        private void textFormatting(pb_PrefabBrowserItemButton button, Text text, string name)/*  Add the extension and turn this text to upper  */
        {
            // The empty GameObject is created at the scene root only as a template; the copy made
            // from it lands under the label, and the template is destroyed.
            GameObject baseGameobject = new GameObject();
            RectTransform rectTransform = text.GetComponent<RectTransform>();
            Vector2 gridSizeDelta = button.GetComponentInParent<pb_GridLayoutGroup>().cellSize;
            topLeft(text.gameObject);
            GameObject sub = Instantiate(baseGameobject, text.transform);
            Destroy(baseGameobject);
            text.fontSize = 14;
            // Adding a RectTransform replaces the plain Transform of the copy, as UI components
            // need.
            sub.AddComponent<RectTransform>();
            sub.AddComponent<CanvasRenderer>();
            Text subText = sub.AddComponent<Text>();
            subText.text = Path.GetExtension(name.ToUpper());
            subText.fontSize = 12;
            topLeft(subText.gameObject);
            // The extension line is placed one label height below: with a label 20 high, it sits
            // at y = -20 from the label's top-left pivot.
            subText.transform.localPosition = new Vector3(0, -(rectTransform.sizeDelta.y),0);
            // Copies color, font and style from the name label to the extension; font size is not
            // copied, so the extension stays at 12.
            copyPasteFormat(subText, text);
            float x = 30;
            float y = text.transform.localPosition.y - 4;
            float z = text.transform.localPosition.z;
            // x is fixed at 30 whatever it was before; only y keeps the old value, shifted by -4.
            text.transform.localPosition = new Vector3(x, y, z);
        }

        /// <summary>
        /// Copies from the second argument to the first.
        /// </summary>
        private void copyPasteFormat(Text text1, Text text2)
        {
            text1.color = text2.color;
            text1.font = text2.font;
            text1.fontStyle = text2.fontStyle;
        }

        /// <summary>
        /// Sets both anchors and the pivot to the top-left corner (0, 1), so the positions
        /// textFormatting sets afterwards place the element's top-left corner.
        /// </summary>
        private void topLeft(GameObject uiObject)
        {
            RectTransform rect = uiObject.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
        }

        /// <summary>
        /// Clears the panel and rebuilds both the global and the local entries from the loaded and uploaded prefabs.
        /// </summary>
        [Button]
        public void ReloadAllInOne()
        {
            // Both dictionaries are cleared, so Add below cannot meet a key left over from an
            // earlier pass; uploads and bundles are read back from their own lists.
            globalPrefabs.Clear();
            prefabs.Clear();

            // Clears every local container, which also holds the global buttons, so both groups
            // are rebuilt from scratch.
            ClearPanel();

            IEnumerable<GameObject> loaded = pb_ResourceManager.LoadAll<GameObject>();

            foreach (GameObject go in loaded)
                globalPrefabs.Add(go, LoadPanel.None);

            foreach (AssetBundle ab in assetBundles)
            {
                IEnumerable<GameObject> assets = ab.LoadAllAssets<GameObject>();

                foreach (GameObject go in assets)
                    prefabs.Add(go, LoadPanel.None);
            }

            /*  Add prefabs from the upload  */

            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in globalUploadedModels)
                globalPrefabs.Add(keyPair.Key, keyPair.Value);

            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in uploadedModels)
                prefabs.Add(keyPair.Key, keyPair.Value);


            int iteration = 0;
            /*  Add prefabs from filesystem  */

            bool global;

            global = true;
            // When showGlobals is false, no global button is built at all; SearchFilter can later
            // only hide or show buttons that exist.
            if (showGlobals)
            {
                foreach (KeyValuePair<GameObject, LoadPanel> keyPair in globalPrefabs)
                {
                    if (keyPair.Key == null)
                        continue;

                    GameObject buttonGo = null;

                    switch (keyPair.Value)
                    {
                        case LoadPanel.Models:
                            buttonGo = pb_ObjectUtility.AddChild(Models);
                            break;

                        case LoadPanel.Videos:
                            buttonGo = pb_ObjectUtility.AddChild(Videos);
                            break;

                        case LoadPanel.Pictures:
                            buttonGo = pb_ObjectUtility.AddChild(Pictures);
                            break;

                        case LoadPanel.Sounds:
                            buttonGo = pb_ObjectUtility.AddChild(Sounds);
                            break;

                        case LoadPanel.Helps:
                            buttonGo = pb_ObjectUtility.AddChild(Helps);
                            break;

                        case LoadPanel.Scripts:
                            buttonGo = pb_ObjectUtility.AddChild(Scripts);
                            break;

                        default:
                            buttonGo = pb_ObjectUtility.AddChild(Unknown);
                            break;
                    }

                    pb_PrefabBrowserItemButton button = buttonGo.AddComponent<pb_PrefabBrowserItemButton>();
                    button.asset = keyPair.Key;

                    // Only uploads have a path; resources get none.
                    button.fullFilePath = globalUploadedModels.Keys.ToList().IndexOf(keyPair.Key) is int g && g >= 0 ? globalFilePaths[g] : "";

                    button.Initialize(false);
                    button.onClick.AddListener(pb_Hierarchy.instance.RebuildInspector);
                    Instantiate(PrefabBrowserDeleteButton, button.transform);
                    // global is always true in this loop, so the badge is added whenever the
                    // prefab is set.
                    if (global && PrefabGlobalFileBadge)
                    {
                        Instantiate(PrefabGlobalFileBadge, button.transform);
                    }
                    if (PrefabFileNameBadge)
                    {
                        GameObject badge = Instantiate(PrefabFileNameBadge, button.transform);
                        /*  Replace last extension and last dot.  */
                        badge.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(keyPair.Key.name.ToUpper());
                        textFormatting(button, badge.GetComponentInChildren<Text>(), keyPair.Key.name);
                    }

                    buttonGo.AddComponent<Mask>();
                    iteration++;
                }
            }

            // The local group starts its own count at 0.
            iteration = 0;
            global = false;
            if (showLocals)
            {
                foreach (KeyValuePair<GameObject, LoadPanel> keyPair in prefabs)
                {
                    // Destroyed or missing keys are logged and skipped, as in the global pass.
                    if (keyPair.Key == null)
                    {
                        Debug.Log("keyPair key is null!");
                        continue;
                    }

                    GameObject buttonGo = null;

                    switch (keyPair.Value)
                    {
                        case LoadPanel.Models:
                            buttonGo = pb_ObjectUtility.AddChild(Models);
                            break;

                        case LoadPanel.Videos:
                            buttonGo = pb_ObjectUtility.AddChild(Videos);
                            break;

                        case LoadPanel.Pictures:
                            buttonGo = pb_ObjectUtility.AddChild(Pictures);
                            break;

                        case LoadPanel.Sounds:
                            buttonGo = pb_ObjectUtility.AddChild(Sounds);
                            break;

                        case LoadPanel.Helps:
                            buttonGo = pb_ObjectUtility.AddChild(Helps);
                            break;

                        case LoadPanel.Scripts:
                            buttonGo = pb_ObjectUtility.AddChild(Scripts);
                            break;

                        default:
                            buttonGo = pb_ObjectUtility.AddChild(Unknown);
                            break;
                    }

                    pb_PrefabBrowserItemButton button = buttonGo.AddComponent<pb_PrefabBrowserItemButton>();
                    button.asset = keyPair.Key;

                    // Same index lookup as the global pass: only local uploads have a path, and
                    // all other entries get an empty string.
                    button.fullFilePath = uploadedModels.Keys.ToList().IndexOf(keyPair.Key) is int l && l >= 0 ? filePaths[l] : "";

                    button.Initialize(false);
                    button.onClick.AddListener(pb_Hierarchy.instance.RebuildInspector);
                    Instantiate(PrefabBrowserDeleteButton, button.transform);
                    // A local entry still gets the global badge when its own UploadedFile
                    // component has its global flag set.
                    if (keyPair.Key.GetComponent<UploadedFile>() && keyPair.Key.GetComponent<UploadedFile>().global && PrefabGlobalFileBadge)
                    {
                        Instantiate(PrefabGlobalFileBadge, button.transform);
                    }
                    if (PrefabFileNameBadge)
                    {
                        GameObject badge = Instantiate(PrefabFileNameBadge, button.transform);
                        /*  Remove last extension and last dot.  */
                        badge.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(keyPair.Key.name.ToUpper());
                        textFormatting(button, badge.GetComponentInChildren<Text>(), keyPair.Key.name);
                    }

                    buttonGo.AddComponent<Mask>();
                    iteration++;
                }
            }

            // Refreshes at once; when called through ReloadWork, a second refresh follows a frame
            // later.
            PanelActuator.instance?.RefreshPanel();
        }

        /// <summary>
        /// Adds the bundle's GameObjects as local entries and rebuilds buttons for every local
        /// entry. The bundle stays referenced so OnDestroy can unload it. Only the buttons of local
        /// entries are destroyed first.
        /// </summary>
        public void AddBundle(AssetBundle ab)
        {
            // Bundle entries get LoadPanel.None, so their buttons go to Unknown.
            assetBundles.Add(ab);

            IEnumerable<GameObject> assets = ab.LoadAllAssets<GameObject>();

            // Add throws if an asset object is already a key in prefabs.
            foreach (GameObject go in assets)
                prefabs.Add(go, LoadPanel.None);

            // Logs each asset name in the bundle.
            foreach (string n in ab.GetAllAssetNames())
                Debug.Log(n);

            // Removes the buttons of all current local entries, the new bundle assets included,
            // before rebuilding every local button below.
            DestroyButtons(true);

            // Buttons built here get no file-name badge, no global badge and no fullFilePath, and
            // null keys are not skipped.
            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in prefabs)
            {
                GameObject buttonGo = null;

                switch (keyPair.Value)
                {
                    case LoadPanel.Models:
                        buttonGo = pb_ObjectUtility.AddChild(Models);
                        break;

                    case LoadPanel.Videos:
                        buttonGo = pb_ObjectUtility.AddChild(Videos);
                        break;

                    case LoadPanel.Pictures:
                        buttonGo = pb_ObjectUtility.AddChild(Pictures);
                        break;

                    case LoadPanel.Sounds:
                        buttonGo = pb_ObjectUtility.AddChild(Sounds);
                        break;

                    case LoadPanel.Helps:
                        buttonGo = pb_ObjectUtility.AddChild(Helps);
                        break;

                    case LoadPanel.Scripts:
                        buttonGo = pb_ObjectUtility.AddChild(Scripts);
                        break;

                    default:
                        buttonGo = pb_ObjectUtility.AddChild(Unknown);
                        break;
                }

                pb_PrefabBrowserItemButton button = buttonGo.AddComponent<pb_PrefabBrowserItemButton>();
                button.asset = keyPair.Key;
                button.Initialize(false);
                button.onClick.AddListener(pb_Hierarchy.instance.RebuildInspector);
                Instantiate(PrefabBrowserDeleteButton, button.transform);

                buttonGo.AddComponent<Mask>();
            }
        }

        /// <summary>
        /// Registers an uploaded object unless a local entry with the same name exists. A Helps
        /// duplicate instead copies its text, and its modelData when present, onto matching
        /// UploadedFile objects, and the new object is destroyed. A duplicate in any other category
        /// returns without adding anything.
        /// </summary>
        public void AddGameObject(GameObject gobject, LoadPanel panel = LoadPanel.None, string filePath = "", bool global = false)
        {
            // Only prefabs is searched, so a global upload is checked against local names only.
            foreach (GameObject go in prefabs.Keys)
            {
                if (go.name == gobject.name)
                {
                    if (prefabs[go] == LoadPanel.Helps)
                    {
                        // FindObjectsOfType(true) includes inactive objects; each UploadedFile
                        // whose fileName matches and that has a TextMeshPro gets the new text.
                        foreach (UploadedFile uploadedFile in FindObjectsOfType<UploadedFile>(true))
                            if ((uploadedFile.fileName == gobject.name) && uploadedFile.GetComponent<TextMeshPro>())
                            {
                                uploadedFile.GetComponent<TextMeshPro>().text = gobject.GetComponent<TextMeshPro>().text;

                                if (gobject.GetComponent<UploadedFile>())
                                {
                                    UploadedFile uf = uploadedFile.GetComponent<UploadedFile>();
                                    if (uf)
                                    {
                                        uf.modelData = gobject.GetComponent<UploadedFile>().modelData;
                                    }
                                }

                                Destroy(gobject);
                            }
                    }

                    // Returns for any name match, Helps or not, so neither dictionary nor the path
                    // list grows.
                    return;
                }
            }

            // The three adds keep positions paired: the first local upload, say a.png with path p,
            // becomes uploadedModels entry 0 and filePaths[0] = p.
            if (global)
                globalPrefabs.Add(gobject, panel);
            else
                prefabs.Add(gobject, panel);

            if (global)
                globalUploadedModels.Add(gobject, panel);
            else
                uploadedModels.Add(gobject, panel);

            if (global)
                globalFilePaths.Add(filePath);
            else
                filePaths.Add(filePath);
        }

        /// <summary>
        /// Coroutine that polls once per frame until an entry named tcName exists in the dictionary
        /// isGlobalNow selects, then attaches a TagCloud whose tags are the UTF-8 data split on
        /// newlines; it keeps yielding for as long as no entry with that name exists.
        /// </summary>
        public IEnumerator AddTagCloud(string tcName, byte[] data)
        {
            bool done = false;
            while (!done)
            {
                foreach (KeyValuePair<GameObject, LoadPanel> keyPair in isGlobalNow ? globalPrefabs : prefabs)
                {
                    if (keyPair.Key.name == tcName)
                    {
                        TagCloud tc = keyPair.Key.AddComponent<TagCloud>();
                        tc.filePath = tcName;
                        string s = Encoding.UTF8.GetString(data);
                        // Example: data red\nblue gives tags red and blue; with \r\n line endings
                        // each tag keeps its trailing \r.
                        tc.tags = s.Split('\n').ToList();
                        done = true;
                        break;
                    }
                }

                if (!done)
                    yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Destroys, in every category container, the buttons of the local entries, or of the
        /// entries that are not local.
        /// </summary>
        private void DestroyButtons(bool local)
        {
            // Every child except AddNewPOI must carry a pb_PrefabBrowserItemButton. With local
            // true, buttons whose asset is a key of prefabs are destroyed; with false, all others.
            foreach (GameObject panel in new[] { Models, Videos, Pictures, Sounds, Helps, Scripts, Unknown })
                foreach (Transform t in panel.transform)
                    if (t.name != "AddNewPOI" && prefabs.ContainsKey(t.GetComponent<pb_PrefabBrowserItemButton>().asset) == local)
                        Destroy(t.gameObject);
        }

        /// <summary>
        /// Remove all children from the panel, or with global only the buttons of entries that are
        /// not local.
        /// </summary>

        private void ClearPanel(bool global = false)
        {
            // The global case reuses DestroyButtons, which skips AddNewPOI in every container; the
            // local case skips it only in Helps.
            if (global)
            {
                DestroyButtons(false);
            }
            else
            {
                foreach (Transform t in Models.transform)
                    Destroy(t.gameObject);

                foreach (Transform t in Pictures.transform)
                    Destroy(t.gameObject);

                foreach (Transform t in Sounds.transform)
                    Destroy(t.gameObject);

                foreach (Transform t in Videos.transform)
                    Destroy(t.gameObject);

                foreach (Transform t in Helps.transform)
                {
                    if (t.name == "AddNewPOI")
                    {
                        continue;
                    }

                    Destroy(t.gameObject);
                }

                foreach (Transform t in Scripts.transform)
                    Destroy(t.gameObject);

                foreach (Transform t in Unknown.transform)
                    Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// Strips every (Clone) and /fileuploader/ from the name, then returns the first matching
        /// local entry, then the first matching global one; POI is checked only after both, and
        /// null is returned otherwise. Example: tree(Clone) matches an entry named tree.
        /// </summary>
        public GameObject GetPrefabFromName(string goName)
        {
            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in prefabs)
            {
                if (keyPair.Key.name == goName.Replace("(Clone)", "").Replace("/fileuploader/", ""))
                    return keyPair.Key;
            }

            foreach (KeyValuePair<GameObject, LoadPanel> keyPair in globalPrefabs)
            {
                if (keyPair.Key.name == goName.Replace("(Clone)", "").Replace("/fileuploader/", ""))
                    return keyPair.Key;
            }

            if (goName == "POI")
                return POIPrefab;

            Debug.Log("TODO: null GetPrefabFromName");
            return null;
        }

        /// <summary>
        /// A button counts as local when no GlobalFile component is found on it or its active
        /// children; each local button found is logged.
        /// </summary>
        private bool IsLocal(Transform t)
        {

            if (!t.gameObject.GetComponentInChildren<GlobalFile>())
                Debug.Log("Local go: " + t.name);

            return !t.gameObject.GetComponentInChildren<GlobalFile>();
        }

        /// <summary>
        /// Filters prefab in the panel based on a provided string.
        /// </summary>
        /// <param name="value">The string to filter prefabs by.</param>
        public void SearchFilter(string value)
        {
            // value must not be null. Lower-casing here and on names makes the name match
            // case-insensitive: Tree matches an asset named BigTree.
            value = value.ToLower();

            /*  Storing the last search value to refresh it when the toggle
                when Local/Global filters  */
            lastSearchValue = value;

            bool searchEmpty = string.IsNullOrEmpty(value);

            foreach (Transform t in Models.transform)
            {
                // | binds tighter than ||, so a button is shown when its name contains the value,
                // the search is empty, or the asset's TagCloud matches.
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                // The toggles run after the match, so a hidden group stays hidden even for
                // matching buttons.
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Pictures.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Sounds.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Videos.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Helps.transform)
            {
                // The AddNewPOI entry keeps its state whatever the search.
                if (t.name == "AddNewPOI")
                    continue;

                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Scripts.transform)
            {
                // This container checks that a TagCloud exists before calling SearchHelp; the
                // other containers call SearchHelp on GetComponent's result directly.
                GameObject prefab = t.GetComponent<pb_PrefabBrowserItemButton>().asset;
                TagCloud tagCloud = prefab.GetComponent<TagCloud>();

                t.gameObject.SetActive(
                (prefab.name).ToLower().Contains(value) | searchEmpty
                ||
                tagCloud
                && tagCloud.SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            foreach (Transform t in Unknown.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
                if (!showLocals)
                {
                    if (IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                if (!showGlobals)
                {
                    if (!IsLocal(t))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }

            //GLOBALS

            if (GModels)
            {

            // The global containers are filtered only by name and tag, never by the toggles, and
            // every G container is expected to be set once GModels is.
            foreach (Transform t in GModels.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GPictures.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GSounds.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GVideos.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GHelps.transform)
            {
                if (t.name == "AddNewPOI")
                    continue;
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GScripts.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            foreach (Transform t in GUnknown.transform)
            {
                t.gameObject.SetActive(
                (t.GetComponent<pb_PrefabBrowserItemButton>().asset.name).ToLower().Contains(value) | searchEmpty
                ||
                t.GetComponent<pb_PrefabBrowserItemButton>().asset.GetComponent<TagCloud>().SearchHelp(value)
                );
            }

            }

            // The refresh runs as a coroutine, so it finishes over the next two frames.
            StartCoroutine(RefreshPanel());
        }

        /// <summary>
        /// Internal function to refresh the whole panel, without deleting and recreating it.
        /// </summary>
        internal IEnumerator RefreshPanel()
        {
            yield return null;
            // Deactivates every direct child, waits one frame, then reactivates every direct
            // child, so each is active afterwards whatever its state before.
            foreach (Transform t in transform) t.gameObject.SetActive(false);
            yield return null;
            foreach (Transform t in transform) t.gameObject.SetActive(true);
            PanelActuator.instance?.RefreshPanel();
        }
    }
}
