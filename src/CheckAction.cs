/*
 * An action that, once triggered, waits until the gaze target has been the chosen object for a set
 * number of seconds and then fires its first output. Triggered finds the object (by hash if
 * needed), builds a highlight copy of its renderers, saves copies of its materials and switches
 * them to fade mode. While the object is watched, Update counts down and raises its alpha. At zero
 * it restores the materials, destroys the highlight and goes inactive. The object is chosen
 * through a selector canvas (TriggerSelection, then SetSelectedGO) or by hash. The time and the
 * hash are serialized.
 */
using System.Collections;
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Runtime.Serialization;
using System;
using System.Linq;
using GILES;
using UnityEngine.Events;

public class CheckAction : ActionObject, ISerializable
{
    public GameObjectPreview gop;
    public string canvasSelectorName = "Canvas_selector";
    public string selectedHash = "";
    /// <summary>
    /// This is the live countdown. It is reduced while watching and reset from _timeToWatch when it
    /// finishes.
    /// </summary>
    public float timeToWatch = 2f;
    public InputField inputTime;

    [SerializeField]
    private GameObject selectedGO = null;
    /// <summary>
    /// Holds the full duration, copied in Triggered. It is used to reset the countdown and to scale
    /// the alpha ramp.
    /// </summary>
    private float _timeToWatch = 2f;
    private GameObject canvasSelector = null;
    /// <summary>
    /// Set by Triggered and cleared when the countdown finishes. While it is false, Update does
    /// nothing beyond base.Update.
    /// </summary>
    private bool active = false;
    private Material[] mats;
    private Material[] origMats;
    private Material highlightMat;

    /// <summary>
    /// Parent of all highlight copies. It is destroyed when the check completes.
    /// </summary>
    private GameObject highlightHolder = null;
    protected SkinnedMeshRenderer[] highlightSkinnedRenderers = null;
    protected SkinnedMeshRenderer[] existingSkinnedRenderers = null;
    protected MeshRenderer[] highlightRenderers = null;
    protected MeshRenderer[] existingRenderers = null;

    public override void Start()
    {
        base.Start();
        // Loaded once and placed in every material slot of every highlight renderer.
        highlightMat = (Material) Resources.Load("SteamVR_HoverHighlightBlue", typeof(Material));
    }

    private bool IsWatching()
    {
        // Unity's bool conversion treats a destroyed or missing selectedGO as false.
        return selectedGO && GazePickupHelper.instance.target == selectedGO;
    }

    [Button()]
    protected virtual void CreateHighlightRenderers()
    {
        // Passing true includes inactive children.
        existingSkinnedRenderers = selectedGO.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        highlightHolder = new GameObject("Highlighter");
        // Each skinned copy shares the original's mesh, bones and root bone, so it deforms with
        // the original.
        highlightSkinnedRenderers = new SkinnedMeshRenderer[existingSkinnedRenderers.Length];
        for (int i = 0; i < existingSkinnedRenderers.Length; i++)
        {
            var existing = existingSkinnedRenderers[i];
            var newSkinned = new GameObject("SkinnedHolder");
            newSkinned.transform.parent = highlightHolder.transform;
            var renderer = newSkinned.AddComponent<SkinnedMeshRenderer>();

            var materials = new Material[existing.sharedMaterials.Length];
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j] = highlightMat;
            }
            renderer.sharedMaterials = materials;
            renderer.sharedMesh = existing.sharedMesh;
            renderer.rootBone = existing.rootBone;
            renderer.updateWhenOffscreen = existing.updateWhenOffscreen;
            renderer.bones = existing.bones;

            highlightSkinnedRenderers[i] = renderer;
        }

        var existingMeshFilters = selectedGO.GetComponentsInChildren<MeshFilter>(true);
        existingRenderers = new MeshRenderer[existingMeshFilters.Length];
        highlightRenderers = new MeshRenderer[existingMeshFilters.Length];
        // These arrays are filled in parallel by index. A filter without a MeshRenderer leaves
        // nulls at its index, which UpdateHighlightRenderers skips.
        for (int i = 0; i < existingMeshFilters.Length; i++)
        {
            var existingMeshFilter = existingMeshFilters[i];
            var existingRenderer = existingMeshFilter.GetComponent<MeshRenderer>();
            if (existingMeshFilter == null || existingRenderer == null)
                continue;

            var newFilter = new GameObject("FilterHolder");
            newFilter.transform.parent = highlightHolder.transform;
            var meshFilter = newFilter.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = existingMeshFilter.sharedMesh;
            var renderer = newFilter.AddComponent<MeshRenderer>();

            var materials = new Material[existingRenderer.sharedMaterials.Length];
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j] = highlightMat;
            }
            renderer.sharedMaterials = materials;
            highlightRenderers[i] = renderer;
            existingRenderers[i] = existingRenderer;
        }

        // Aligns the copies at once instead of waiting for the next Update.
        UpdateHighlightRenderers();
    }

    /// <summary>
    /// Returns early until CreateHighlightRenderers has built the holder. Copies take the
    /// originals' world position and rotation. Because the holder is a fresh GameObject with unit
    /// scale, setting localScale to the original's lossyScale matches the world scale. Skinned
    /// copies also get the original's bounds and blend shape weights.
    /// </summary>
    protected virtual void UpdateHighlightRenderers()
    {
        if (highlightHolder == null)
            return;

        for (int i = 0; i < existingSkinnedRenderers.Length; i++)
        {
            var existingRenderer = existingSkinnedRenderers[i];
            var highlightRenderer = highlightSkinnedRenderers[i];
            if (existingRenderer != null && highlightRenderer != null)
            {
                highlightRenderer.transform.position = existingRenderer.transform.position;
                highlightRenderer.transform.rotation = existingRenderer.transform.rotation;
                highlightRenderer.transform.localScale = existingRenderer.transform.lossyScale;
                highlightRenderer.localBounds = existingRenderer.localBounds;
                var blendShapes = existingRenderer.sharedMesh.blendShapeCount;
                for (int j = 0; j < blendShapes; j++)
                {
                    highlightRenderer.SetBlendShapeWeight(j, existingRenderer.GetBlendShapeWeight(j));
                }
            }
        }

        for (int i = 0; i < highlightRenderers.Length; i++)
        {
            var existingRenderer = existingRenderers[i];
            var highlightRenderer = highlightRenderers[i];
            if (existingRenderer != null && highlightRenderer != null)
            {
                highlightRenderer.transform.position = existingRenderer.transform.position;
                highlightRenderer.transform.rotation = existingRenderer.transform.rotation;
                highlightRenderer.transform.localScale = existingRenderer.transform.lossyScale;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        base.Update();
        
        if (!active) return;
        
        if (!selectedGO)
        {
            // If the object is missing, it is found again from the stored hash on every active
            // frame.
            selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
        } 
        UpdateHighlightRenderers();

        if (IsWatching())
        {
            // Only the first child MeshRenderer's materials are faded, and they are fetched once.
            if (mats == null)
            {
                mats = selectedGO.GetComponentInChildren<MeshRenderer>().materials;
            }
            timeToWatch -= Time.deltaTime;
            // With _timeToWatch = 2 the divisor is 2.667. At timeToWatch 2 the ratio is 0.75,
            // giving alpha 0.25. At 1 the alpha is 0.625, and at 0 it is 1.0, so the alpha rises
            // linearly over the countdown.
            Macro.SetMaterialAlpha(mats, 0.25f + Mathf.Abs(0.75f - timeToWatch / (_timeToWatch / 0.75f)));
            
            if (timeToWatch <= 0)
            {
                // The saved materials are put back before the output fires, so the next action
                // sees the object's normal look; the full duration comes back for the next trigger.
                selectedGO.GetComponentInChildren<MeshRenderer>().materials = origMats;
                timeToWatch = _timeToWatch;
                // This needs at least one entry in outPuts.
                TriggerOutput(outPuts[0].name);
                Destroy(highlightHolder);
                active = false;
            }
        }
    }

    public void InputEnded(string input)
    {
        // Empty input sets the time to 0, so the next trigger completes on the first frame the
        // object is watched.
        if (input == "")
        {
            timeToWatch = 0;
            return;
        }
                
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        var nfi = culture.NumberFormat;

        // The separator is normalized because float.Parse below uses the current culture.
        input = input.Replace(',', nfi.CurrencyDecimalSeparator[0]);
        input = input.Replace('.', nfi.CurrencyDecimalSeparator[0]);

        inputTime.text = input;
        
        // Accepts the form "minutes:seconds". For example, "1:30" gives 1*60 + 30 = 90 seconds.
        if (input.Contains(":"))
        {
            var s = input.Split(':');
            timeToWatch = int.Parse(s[0]) * 60;
            timeToWatch += float.Parse(s[1]);
        }
        else
        {
            timeToWatch = float.Parse(input);
        }
        
        // Only seconds modulo 60 are shown, with '.' as the separator. For example, 90 seconds
        // shows as "30.00".
        inputTime.text = (timeToWatch % 60).ToString("00.00").Replace(',','.');
    }
    
    public override void Triggered(string id)
    {
        base.Triggered(id);
        
        active = true;
        // Snapshots the full duration for the reset and the alpha ramp in Update.
        _timeToWatch = timeToWatch;

        // Failures are only logged, and active stays true.
        try
        {
            if (!selectedGO)
            {
                selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
            }

            CreateHighlightRenderers();

            mats = selectedGO.GetComponentInChildren<MeshRenderer>().materials;
            origMats = new Material[mats.Length];
            // origMats holds copies of the materials taken before the fade mode is applied, so
            // the fade does not change them.
            for (int i = 0; i < mats.Length; i++) origMats[i] = new Material(mats[i]);
            Macro.ChangeMaterialsModeToFadeMode(mats);
            Macro.SetMaterialAlpha(mats, 0.25f);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Null is ignored. If the preview already had an asset it is reinitialized, otherwise it is
    /// initialized for the first time. The name label is then updated.
    /// </summary>
    public void SetGameObject(GameObject go)
    {
        if (go == null)
            return;
        
        var hasGoAlready = gop.asset != null;
        
        gop.asset = go;
        if (!gop.enabled)
            gop.enabled = true;

        if (hasGoAlready)
            gop.ReInitialize();
        else
            gop.Initialize(false);
            
        selectedGO = go;
        this.GetComponentInChildren<ObjectDroppedEvent>().NameText.text = go.name;
    }

    /// <summary>
    /// The passed hash is stored only if none is stored yet. The coroutine waits at least one end
    /// of frame and keeps waiting while loading, then resolves the passed hash.
    /// </summary>
    public IEnumerator SetGameObjectJob(string hash)
    {
        if(selectedHash == "") selectedHash = hash;
        
        yield return new WaitForEndOfFrame();

        while (LoadingManager.instance.isLoading)
        {
            yield return new WaitForEndOfFrame();
        }
        
        SetGameObject(hash);
    }

    /// <summary>
    /// An empty hash returns before anything changes. An unresolved hash still overwrites gop.asset
    /// with the null result before returning.
    /// </summary>
    public void SetGameObject(string hash)
    {
        if (hash == "") return;
        var hasGoAlready = gop.asset != null;
        gop.asset = HashingManager.instance.GetGOFromHash(hash);
        if (gop.asset == null)
            return;

        if (!gop.enabled)
            gop.enabled = true;

        if (hasGoAlready)
            gop.ReInitialize();
        else
            gop.Initialize(false);
        
        selectedGO = gop.asset;
        this.GetComponentInChildren<ObjectDroppedEvent>().NameText.text = gop.asset.name;
    }
    
    /// <summary>
    /// Callback for the selector's button. It removes itself as a listener so repeated selections
    /// don't add handlers, swaps the canvases back and clears the editor selection.
    /// </summary>
    public void SetSelectedGO()
    {
        SetGameObject(pb_Selection.activeGameObject);
        canvasSelector.GetComponent<Canvas>().enabled = false;
        this.GetComponentInParent<Canvas>().enabled = true;
        canvasSelector.GetComponentInChildren<UnityEngine.UI.Button>().onClick.RemoveListener(SetSelectedGO);
        pb_Selection.Clear();
    }
    
    /// <summary>
    /// Finds the selector canvas by name once and caches it. It then hides this action's canvas,
    /// shows the selector and hooks its button to SetSelectedGO.
    /// </summary>
    public void TriggerSelection()
    {    
        if(!canvasSelector)
            canvasSelector = GameObject.Find(canvasSelectorName);
        
        if (!canvasSelector)
        {
            Debug.LogError(canvasSelectorName + " not found!");
            return;
        }
        this.GetComponentInParent<Canvas>().enabled = false;
        
        canvasSelector.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(SetSelectedGO);
        canvasSelector.GetComponent<Canvas>().enabled = true;
        pb_SelectionHandle.instance.SetTool(Tool.None);
    }
    
    /// <summary>
    /// Can return null when the stored hash does not resolve.
    /// </summary>
    [CanBeNull]
    public GameObject GetGameObject()
    {
        if (selectedGO == null)
            SetGameObject(selectedHash);
        return selectedGO;
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("selectedGO",selectedGO, typeof(GameObject));
        info.AddValue("timeToWatch",timeToWatch, typeof(float));
        
        // A null selectedGO also lands in the catch and writes the stored hash.
        try
        {
            // The hash is taken from selectedGO's HashHolder; without one, the stored hash is
            // written.
            info.AddValue("selectedGOHash", selectedGO.GetComponent<HashHolder>().Hash, typeof(string));
        }
        catch (Exception e)
        {
            info.AddValue("selectedGOHash", selectedHash, typeof(string));
        }
    }

    public CheckAction(SerializationInfo info, StreamingContext context) :
        base(info, context)
    {
        selectedGO = (GameObject) info.GetValue("selectedGO", typeof(GameObject));

        // The loop stops at the hash entry, so timeToWatch is read only if it is enumerated before
        // the hash, as GetObjectData writes it. Data missing either key leaves that field at its
        // default.
        var enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var entry = enumerator.Current;
            if (entry.Name == "selectedGOHash")
            {
                selectedHash = info.GetString("selectedGOHash");
                break;
            }

            if (entry.Name == "timeToWatch")
            {
                timeToWatch = info.GetSingle("timeToWatch");
            }
        }
        
    }
}
