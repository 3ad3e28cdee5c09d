/*
 * Manages one trigger volume instantiated from a prefab under the scene's "SpawnPoint" object and
 * keeps its local position, rotation and scale in the three stored vectors. Triggered places the
 * volume, optionally under a follow target, and activates it, and TriggerNow fires the first
 * output and hides it again. The follow target is found lazily from selectedHash through
 * HashingManager. Choosing that target swaps the UI: TriggerSelection shows the selector canvas,
 * wires its two buttons and moves the Hierarchy panel there, and SetSelectedGO or CancelSelection
 * undoes all of that. The stored transform is captured when the volume leaves the editor selection
 * and is written out from the live volume on serialization.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GILES;
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TriggerAction : ActionObject, ISerializable
{
    #region Variables

    public GameObject triggerPrefab;
    public Toggle followGameobject;
    public Toggle visuals;
    public Toggle once;

    public Vector3 triggerPosition;
    public Vector3 triggerRotation;
    public Vector3 triggerScale;

    /// <summary>
    /// triggerGo is created in Start unless OverrideTriggerObject assigned one first; followGo
    /// stays null until GetGameObject, SetGameObjectJob, SetSelectedGO or deserialization fills it.
    /// </summary>
    protected GameObject triggerGo;
    protected GameObject followGo;

    /// <summary>
    /// Set by TriggerNow so that, while triggerOnce is on, later calls do nothing.
    /// </summary>
    private bool triggerDone;

    internal bool showVisuals;
    internal bool bFollowGo;
    internal bool triggerOnce = true;

    public string canvasSelectorName = "Canvas_selector";
    private GameObject canvasSelector;
    private GameObject canvasHierarchy;
    private GameObject canvas;

    private GameObject hoverShow;

    /// <summary>
    /// Hash of the follow target; an empty string means none has been recorded.
    /// </summary>
    public string selectedHash = "";

    #endregion

    #region Override

    public override void Start()
    {
        base.Start();
        // Both the volume and the selection listener are set up only when no volume exists yet, so
        // an overridden volume gets no listener here.
        if (!triggerGo)
        {
            triggerGo = Instantiate(triggerPrefab, GameObject.Find("SpawnPoint").transform);
            triggerGo.GetComponent<TriggerActionHelper>().SetTAParent(this);
            pb_Selection.AddOnRemovedFromSelectionListener(OnRemovedFromSelection);
        }
    }

    public void Update()
    {
        base.Update();
        // The flag is only ever raised here, never cleared, once the volume has been in view.
        if (isInFieldOfView(triggerGo)) actionRecognized = true;
    }

    #endregion

    public void OnValueChanged(bool value) { showVisuals = value; }

    public void OnValueChangedOnce(bool value) { triggerOnce = value; }

    public void OnValueChangedFollow(bool value) { bFollowGo = value; }

    public void SetTriggerTransformNow()
    {
        // A zero vector counts as "not stored". For example, a saved rotation of (0,0,0) leaves
        // the prefab's own rotation in place.
        if (triggerPosition != new Vector3()) triggerGo.transform.localPosition = triggerPosition;
        if (triggerRotation != new Vector3()) triggerGo.transform.localEulerAngles = triggerRotation;
        if(triggerScale != new Vector3()) triggerGo.transform.localScale = triggerScale;
        // The toggle references are checked because any of them may be unassigned.
        if (visuals) visuals.isOn = showVisuals;
        if (followGameobject) followGameobject.isOn = bFollowGo;
        if (once) once.isOn = triggerOnce;
        
        triggerGo.GetComponent<TriggerActionHelper>().SetTAParent(this);
        
        // The volume stays inactive until Triggered or SelectTrigger shows it.
        triggerGo.SetActive(false);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.isEditor)
        {
            // Only one hover preview exists at a time.
            if (hoverShow) Destroy(hoverShow);
            hoverShow = Instantiate(triggerPrefab, GameObject.Find("SpawnPoint").transform);
            
            // GetGameObject also fills followGo, which is what lets the next line use the field
            // directly.
            if (bFollowGo && GetGameObject())
            {
                hoverShow.transform.SetParent(followGo.transform);
                // When it follows a target with no stored position, the preview sits at the
                // target's origin. A stored position overrides this just below.
                if(triggerPosition == new Vector3()) hoverShow.transform.localPosition = Vector3.zero;
            }

            if (triggerPosition != new Vector3()) hoverShow.transform.localPosition = triggerPosition;
            if (triggerRotation != new Vector3()) hoverShow.transform.localEulerAngles = triggerRotation;
            if (triggerScale != new Vector3()) hoverShow.transform.localScale = triggerScale;
            
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.isEditor) Destroy(hoverShow);
    }

    #region Function calls from UI

    private void OnRemovedFromSelection(IEnumerable<GameObject> selection)
    {
        // Runs for every selection removal and acts only when the removed set contains the volume.
        // The transform is captured after the volume is deactivated and the stage-manager button
        // is clicked.
        if (!triggerGo) return;
        foreach (var selectedGO in selection)
            if (selectedGO == triggerGo)
            {
                triggerGo.SetActive(false);
                GameObject.Find("Btn_StageMgr").GetComponent<Button>().onClick.Invoke();
                triggerPosition = triggerGo.transform.localPosition;
                triggerRotation = triggerGo.transform.localEulerAngles;
                triggerScale = triggerGo.transform.localScale;
            }
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
       
        // Following resets the local pose to the target's origin first, so the stored non-zero
        // components below are offsets relative to the target.
        if ( bFollowGo && GetGameObject())
        {
            triggerGo.transform.SetParent(followGo.transform);
            triggerGo.transform.localPosition = Vector3.zero;
            triggerGo.transform.localEulerAngles = Vector3.zero;
        }

        if (triggerPosition != new Vector3()) triggerGo.transform.localPosition = triggerPosition;
        if (triggerRotation != new Vector3()) triggerGo.transform.localEulerAngles = triggerRotation;
        if (triggerScale != new Vector3()) triggerGo.transform.localScale = triggerScale;

        // Only the renderer is hidden, so the active volume still works without being drawn.
        if (!showVisuals) triggerGo.GetComponent<MeshRenderer>().enabled = false;
        
        triggerGo.SetActive(true);
        
        // The world position is taken after all placement steps.
        StartCoroutine(ShowPreview(triggerGo.transform.position));
    }

    public void SetSelectedGO()
    {
        // The follow target is whatever the editor has selected at the moment of confirming.
        followGo = pb_Selection.activeGameObject;

        canvasSelector.GetComponent<Canvas>().enabled = false;
        GetComponentInParent<Canvas>().enabled = true;
        canvasSelector.transform.GetChild(0).GetComponent<Button>().onClick.RemoveListener(SetSelectedGO);
        canvasSelector.transform.GetChild(1).GetComponent<Button>().onClick.RemoveListener(CancelSelection);

        pb_Selection.Clear();
        pb_MonoBehaviourSingleton<pb_SelectionHandle>.instance.SetTool(Tool.Position);

        // false keeps the panel's local layout when it is moved back under the main canvas.
        canvasHierarchy.transform.SetParent(canvas.transform, false);
        
        
        triggerGo.SetActive(true);
        triggerGo.GetComponent<MeshRenderer>().enabled = true;
        // The volume is selected for moving only in follow mode, after it has been parented to the
        // target.
        if (bFollowGo && GetGameObject())
        {
            triggerGo.transform.SetParent(followGo.transform);
            if(triggerPosition == new Vector3()) triggerGo.transform.localPosition = Vector3.zero;
            pb_Selection.SetSelection(triggerGo);
        }
        
    }

    public void CancelSelection()
    {
        canvasSelector.GetComponent<Canvas>().enabled = false;
        GetComponentInParent<Canvas>().enabled = true;
        canvasSelector.transform.GetChild(0).GetComponent<Button>().onClick.RemoveListener(SetSelectedGO);
        canvasSelector.transform.GetChild(1).GetComponent<Button>().onClick.RemoveListener(CancelSelection);

        pb_Selection.Clear();
        pb_MonoBehaviourSingleton<pb_SelectionHandle>.instance.SetTool(Tool.Position);

        canvasHierarchy.transform.SetParent(canvas.transform, false);
    }

    public void TriggerSelection()
    {
        // After the first successful lookup, the selector reference is cached.
        if (!canvasSelector) canvasSelector = GameObject.Find(canvasSelectorName);

        if (!canvasSelector)
        {
            Debug.LogError(canvasSelectorName + " not found!");
            return;
        }

        GetComponentInParent<Canvas>().enabled = false;
        // Child 0 confirms and child 1 cancels. Both handlers remove these listeners, so repeated
        // selections do not stack them.
        canvasSelector.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(SetSelectedGO);
        canvasSelector.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(CancelSelection);
        canvasSelector.GetComponent<Canvas>().enabled = true;

        pb_MonoBehaviourSingleton<pb_SelectionHandle>.instance.SetTool(Tool.None);

        // GameObject.Find returns only active objects.
        canvas = GameObject.Find("Canvas");
        if (canvas == null)
        {
            Debug.LogError("canvas not found!");
            return;
        }

        canvasHierarchy = GameObject.Find("Hierarchy");

        if (canvasHierarchy == null)
        {
            Debug.LogError("Hierarchy not found!");
            return;
        }

        // false keeps the Hierarchy panel's local layout while it sits under the selector.
        canvasHierarchy.transform.SetParent(canvasSelector.transform, false);
    }

    #endregion

    public override void Deactivate()
    {
        Debug.Log("Trigger deactivated!");
        triggerGo.SetActive(false);
    }

    public override void Remove()
    {
        // This unsubscribes the handler that Start registered.
        pb_Selection.instance.OnRemovedFromSelection -= OnRemovedFromSelection;
        Destroy(triggerGo);
        base.Remove();
    }

    #region Button call

    [Button]
    public void TriggerNow()
    {
        // While triggerOnce is on, only the first call fires: a second call finds triggerDone true
        // and does nothing.
        if (triggerOnce)
        {
            if (!triggerDone)
            {
                // Only the first entry of outPuts is fired.
                TriggerOutput(outPuts[0].name);
                statusImg.color = Color.green;
                triggerDone = true;
                triggerGo.SetActive(false);
                SoundManager.instance?.PlaySuccessSound();
            }
        }
        else
        {
            TriggerOutput(outPuts[0].name);
            statusImg.color = Color.green;
            triggerGo.SetActive(false);
            SoundManager.instance?.PlaySuccessSound();
        }
    }

    public void SelectTrigger()
    {
        GameObject.Find("Btn_StageMgr").GetComponent<Button>().onClick.Invoke();
        // In follow mode, the target selection UI opens first instead of selecting the volume
        // directly.
        if (bFollowGo)
        {
            TriggerSelection();
            return;
        }

        triggerGo.SetActive(true);
        triggerGo.GetComponent<MeshRenderer>().enabled = true;
        pb_Selection.SetSelection(triggerGo);
        pb_MonoBehaviourSingleton<pb_SelectionHandle>.instance.SetTool(Tool.Position);
    }

    #endregion

    #region Public Functions

    public GameObject GetTriggerGO() { return triggerGo; }

    public void OverrideTriggerObject(GameObject o)
    {
        triggerGo = o;
        // The helper is rebound to this action, and Start then skips creating its own volume.
        triggerGo.GetComponent<TriggerActionHelper>().SetTAParent(this);
    }

    [CanBeNull]
    public string GetInput()
    {
        try
        {
            // Takes the first key in enumeration order; an empty collection throws, which is
            // turned into null.
            return inIDs.Keys.ToList()[0];
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    [CanBeNull]
    public GameObject GetGameObject()
    {
        // The hash is looked up again on every call for as long as nothing is found.
        if (followGo == null) followGo = pb_MonoBehaviourSingleton<HashingManager>.instance.GetGOFromHash(selectedHash);
        return followGo;
    }

    public IEnumerator SetGameObjectJob(string hash)
    {
        // A hash that is already stored takes precedence over the argument. The lookup waits for
        // at least one frame end and then until loading has finished.
        if (selectedHash == "") selectedHash = hash;
        yield return new WaitForEndOfFrame();
        while (pb_MonoBehaviourSingleton<LoadingManager>.instance.isLoading)
            yield return new WaitForEndOfFrame();
        followGo = pb_MonoBehaviourSingleton<HashingManager>.instance.GetGOFromHash(selectedHash);
    }

    #endregion

    #region Serialization


    public new void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        // The live volume's transform is saved, not the stored vectors, so triggerGo must exist
        // when serializing.
        info.AddValue("triggerPosition", triggerGo.transform.localPosition);
        info.AddValue("triggerRotation", triggerGo.transform.localEulerAngles);
        info.AddValue("triggerScale", triggerGo.transform.localScale);
        info.AddValue("showVisuals", showVisuals);
        info.AddValue("triggerOnce", triggerOnce);
        info.AddValue("bFollowGo", bFollowGo);
        // Calling GetGameObject here also resolves followGo for the hash lookup below.
        info.AddValue("followGo", GetGameObject());
        try
        {
            // The live HashHolder hash of the target is preferred. If that fails and a
            // selectedHash exists, that is saved instead. With neither available, the exception is
            // swallowed and no selectedGOHash entry is written.
            if (string.IsNullOrEmpty(selectedHash))
            {
                info.AddValue("selectedGOHash", followGo.GetComponent<HashHolder>().Hash);
            }
            else
            {
                try
                {
                    info.AddValue("selectedGOHash", followGo.GetComponent<HashHolder>().Hash);
                }
                catch (System.Exception)
                {
                    info.AddValue("selectedGOHash", selectedHash);
                }
            }
        }
        catch (System.Exception)
        {
        }
        
    }
    
    
    // The special constructor is used to deserialize values
    public TriggerAction(SerializationInfo info, StreamingContext context) : base(info, context) {
        // SerializationInfo.GetValue throws when an entry is missing, so these three entries are
        // required for construction.
        triggerPosition = (Vector3) info.GetValue("triggerPosition", typeof(Vector3));
        triggerRotation = (Vector3) info.GetValue("triggerRotation", typeof(Vector3));
        triggerScale = (Vector3) info.GetValue("triggerScale", typeof(Vector3));
        // The remaining entries share one try block: the first missing one skips the rest, which
        // keep their defaults, for example triggerOnce true.
        try
        {
            showVisuals = info.GetBoolean("showVisuals");
            triggerOnce = info.GetBoolean("triggerOnce");
            bFollowGo = info.GetBoolean("bFollowGo");
            followGo = (GameObject) info.GetValue("followGo", typeof(GameObject));
            
            // The entries are scanned for selectedGOHash first because only then is it present,
            // and GetString would throw otherwise.
            SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();
            while(infoEnumerator.MoveNext()){
                if (infoEnumerator.Current.Name == "selectedGOHash")
                {
                    selectedHash = info.GetString("selectedGOHash");
                    break;
                }
            }
            
        }
        catch (System.Exception){ }
        

    }
    #endregion
    
    
    private IEnumerator ShowPreview(Vector3 TargetPosition)
    {
        // The preview runs only in Edit or Optimization mode, one frame end after triggering.
        if (pb_MonoBehaviourSingleton<MiscLogicManager>.instance.mode != MiscLogicManager.CurrentMode.Edit &&
            pb_MonoBehaviourSingleton<MiscLogicManager>.instance.mode != MiscLogicManager.CurrentMode.Optimization) yield break;
        
        yield return new WaitForEndOfFrame();
        FollowMe.Instance?.StartFollowing(TargetPosition, triggerGo);
        yield return null;
    }
}
