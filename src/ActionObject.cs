/*
 * Graph node that runs as a MonoBehaviour. Each input and output GameObject gets a fresh GUID key
 * in inIDs/outIDs, and Start subscribes to Controller.Instance.OnTrigger so that a trigger
 * matching an input key calls Triggered. Triggered sets actionStarted, Update then accumulates
 * recognition and spent time, and TriggerOutput forwards an output id to the controller and
 * reports the timings to the stats singletons. Minimize and Maximize animate the node's height and
 * port scales over 31 frames, with inAnim acting as a lock and the lines redrawn each frame.
 * ISerializable support writes names, ids and position, and the deserialization constructor
 * rebuilds them under a holder object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;
using System.Runtime.Serialization;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;
using GILES;
using UnityEngine.EventSystems;
using TypeReferences;
using System.Xml.Linq;
using TMPro;

[Serializable]
public class ActionObject : MonoBehaviour, ISerializable, IPointerEnterHandler, IPointerExitHandler {

	#region vars

	public List<GameObject> inPuts;
	public List<GameObject> outPuts;
	public List<GameObject> hideOnMinimize = new List<GameObject>();
	[ClassExtends(typeof(ActionObject))]
	public List<ClassTypeReference> acceptInputTypes; // this is used to limit the types of input action you can use in this action object.
	public Image statusImg; // test purpose

	/// <summary>
	/// Keys are GUID strings made in AddInput/AddOutput; each value is the port GameObject, which
	/// is also renamed to its key. GetInput() and GetInput(int) index into Keys.ToList().
	/// </summary>
	internal Dictionary<string, GameObject> inIDs;
	internal Dictionary<string, GameObject> outIDs;

	internal bool actionStarted = false; // tells if this action started
	internal bool actionRecognized = false; // tells if this action was recognized
	internal float spentTimeOnAction = 0f;
	internal float recognitionTimeOnAction = 0f;
	internal float penaltyTime = 0f;
	internal float timeInUse = 0f;
	/// <summary>
	/// Zero turns the takt check in TriggerOutput off; a positive value is the limit
	/// spentTimeOnAction is compared against.
	/// </summary>
	internal float taktTime = 0;

	public string action; // this is the action name that will be in the inspector
	public string ID; // its NOT AN ID, since it can be repeated, its just features unique name
	public string comment; // this can be fill in the inspector, just for the VR GUI

	protected float originalHeight;
	/// <summary>
	/// Filled one frame after SaveOrigInPos, index for index with inPuts; minimize() and maximize()
	/// lerp from these entries, so the list must line up with inPuts.
	/// </summary>
	List < Vector2 > origInPositions;

	internal bool minimized;
	bool inAnim = false; // tell if currently animating minimize/maximize process
	
	internal bool setupOk = false; // tell if setup is ok;
	bool die = false;   // waiter action tried destroying another

	public bool IsCounting;
	internal bool FailedTakt;

	#endregion

	/// <summary>
	/// inAnim blocks a second toggle until the running coroutine clears it; minimized flips at
	/// once, before the animation finishes.
	/// </summary>
	public void ToggleWindowSize() {
		if(inAnim) {
			return;
		}
		inAnim = true;
		
		if(minimized) {
			Maximize();		
		} else {
			Minimize();		
		}
		
		minimized = !minimized;
	}

	/// <summary>
	/// Repeats ten rounds of waiting until neither loading flag is set and then waiting 0.1 s, so
	/// the minimize lands at least about one second after loading settles and is applied without
	/// animation.
	/// </summary>
	public IEnumerator LateMinimize () {
		int tries = 0;
		
		while(tries < 10) {
			// wait until fully loaded
			while(LoadingManager.instance.isLoading || LoadingManager.instance.MainLoading) {
				yield return null;
			}
			yield return new WaitForSeconds(.1f);
			tries++;
		}

		InstaMinimize();
	}
	
	/// <summary>
	/// Jumps straight to the layout minimize() reaches on its last frame, without touching inAnim
	/// or minimized.
	/// </summary>
	public void InstaMinimize () {
		foreach(GameObject go in hideOnMinimize) {
			CanvasGroup cg = go.GetComponent<CanvasGroup>();
			if(!cg) {
				cg = go.AddComponent<CanvasGroup>();
			}
			cg.alpha = 0;
			cg.blocksRaycasts = false;
		}
		
		float smallHeight = 85;
		bool isThisWaiterAction = this is WaiterAction;

		RectTransformExtensions.SetHeight(transform as RectTransform, smallHeight);

		for(int i = 0; i < outPuts.Count; i ++) {
			(outPuts[i].transform as RectTransform).localScale = Vector3.one * 0.45f;
		}

		for(int i = 0; i < inPuts.Count; i ++) {
			RectTransform inPutRT = inPuts[i].transform as RectTransform;
			inPutRT.localScale = Vector3.one * 0.45f;
			// Inputs of a WaiterAction sit 30 units to the right when minimized; other nodes
			// collapse their inputs to the anchor origin.
			inPutRT.anchoredPosition = isThisWaiterAction ? new Vector2(30f, 0f) : Vector2.zero;
		}
		
		try {
			LineDrawer.Instance.ReDraw(name);
		} catch(Exception e) {}
	}

	[Button]
	public void Minimize () {
		foreach(GameObject go in hideOnMinimize) {
			CanvasGroup cg = go.GetComponent<CanvasGroup>();
			if(!cg) {
				cg = go.AddComponent<CanvasGroup>();
			}
			StartCoroutine(CanvasFade(cg, true));
		}
		StartCoroutine(minimize());
	}

	[Button]
	public void Maximize () {
		foreach(GameObject go in hideOnMinimize) {
			CanvasGroup cg = go.GetComponent<CanvasGroup>();
			if(!cg) {
				cg = go.AddComponent<CanvasGroup>();
			}
			StartCoroutine(CanvasFade(cg, false));
		}
		StartCoroutine(maximize());
	}

	/// <summary>
	/// Runs 31 frames, i from 0 to 30, so alpha ends at exactly 0 or 1; raycasts are blocked from
	/// the first frame of a hide and re-enabled from the first frame of a show.
	/// </summary>
	IEnumerator CanvasFade(CanvasGroup cg, bool hide = true) {
		for(int i = 0; i <= 30; i ++) {
			if(hide) {
				cg.alpha = 1 - (i/30f);
				cg.blocksRaycasts = false;
			} else {
				cg.alpha = (i/30f);
				cg.blocksRaycasts = true;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Lerps from originalHeight to 85 over 31 frames, e.g. with originalHeight 200, i = 15 gives
	/// 200 + (85 - 200) * 0.5 = 142.5. Input positions are read from origInPositions, so it needs
	/// one entry per input before this runs.
	/// </summary>
	IEnumerator minimize () {
		float smallHeight = 85;
		bool isThisWaiterAction = this is WaiterAction;
		for(int i = 0; i <= 30; i ++) {

			RectTransformExtensions.SetHeight(transform as RectTransform, Mathf.Lerp(originalHeight, smallHeight, i/30f));
			
			for(int j = 0; j < outPuts.Count; j ++) {
				(outPuts[j].transform as RectTransform).localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.45f, i/30f);
			}
			
			for(int j = 0; j < inPuts.Count; j ++) {
				RectTransform inPutRT = inPuts[j].transform as RectTransform;
				inPutRT.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.45f, i/30f);
				inPutRT.anchoredPosition = Vector2.Lerp(origInPositions[j], isThisWaiterAction ? new Vector2(30f, 0f) : Vector2.zero, i/30f);
			}

			// A failed redraw pauses the animation for one second before the next step rather than
			// retrying every frame.
			bool redrawFailed = false;
			try {
				LineDrawer.Instance.ReDraw(name);
			} catch(Exception e) {
				redrawFailed = true;
			}
			if(redrawFailed) {
				yield return new WaitForSeconds(1f);
			}

			yield return null;
		}
		
		// Clearing inAnim here is what lets ToggleWindowSize run again.
		inAnim = false;
	}
	
	/// <summary>
	/// Same interpolation run backwards with t = 1 - i/30, so i = 0 gives the minimized layout and
	/// i = 30 restores originalHeight and full scale; redraw failures are ignored here without a
	/// pause.
	/// </summary>
	IEnumerator maximize () {
		float smallHeight = 85;
		bool isThisWaiterAction = this is WaiterAction;
		for(int i = 0; i <= 30; i ++) {

			RectTransformExtensions.SetHeight(transform as RectTransform, Mathf.Lerp(originalHeight, smallHeight, 1 - (i/30f)));

			for(int j = 0; j < outPuts.Count; j ++) {
				outPuts[j].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.45f, 1 - i/30f);
			}
			
			for(int j = 0; j < inPuts.Count; j ++) {
				RectTransform inPutRT = inPuts[j].transform as RectTransform;
				inPutRT.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.45f, 1 - i/30f);
				inPutRT.anchoredPosition = Vector2.Lerp(origInPositions[j], isThisWaiterAction ? new Vector2(30f, 0f) : Vector2.zero, 1 - i/30f);
			}

			try {
				LineDrawer.Instance.ReDraw(name);
			} catch(Exception e) {}

			yield return null;
		}
		
		inAnim = false;
	}

	/// <summary>
	/// Must run while the node is at full size, since maximize() returns to this value.
	/// </summary>
	public void GetOriginalHeight () {
		originalHeight = (transform as RectTransform).sizeDelta.y;
	}

	/// <summary>
	/// Returns the four world-space corners in GetWorldCorners order: bottom-left, top-left,
	/// top-right, bottom-right.
	/// </summary>
	public List<Vector2> GetSides () {
		List<Vector2> l = new List<Vector2>();
		Vector3 [] corners = new Vector3[4];
		(transform as RectTransform).GetWorldCorners(corners);
		foreach(Vector3 v in corners) {
			l.Add(v);
		}
		return l;
	}

	#region serialize/deserialize

	/// <summary>
	/// Writes the keys the deserialization constructor reads; the GameObject name goes out under
	/// "name" and comes back as ID.
	/// </summary>
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
		info.AddValue("name", name, typeof(string));
		info.AddValue("comment", comment, typeof(string));
		info.AddValue("minimized", minimized, typeof(bool));
		info.AddValue("acceptInputTypes", acceptInputTypes);
		info.AddValue("inIDs", inIDs);
		info.AddValue("outIDs", outIDs);
		info.AddValue("localPos", transform.localPosition, typeof(Vector3));
	}

	public ActionObject() {
	}

	/// <summary>
	/// Makes a new GameObject named after the saved name, parents it under a shared holder found or
	/// created by name, and places it at the saved local position. comment and minimized are read
	/// inside try blocks, so data without those keys still loads with the defaults.
	/// </summary>
	public ActionObject(SerializationInfo info, StreamingContext context) {

		if(GameObject.Find("abortion") == null) {
			new GameObject("abortion");
		}

		Transform t = GameObject.Find("abortion").transform;
		GameObject go = new GameObject((string)info.GetValue("name", typeof(string)));
		this.ID = (string)info.GetValue("name", typeof(string));
		 
		go.transform.SetParent(t);
		inIDs = (Dictionary<string, GameObject>)info.GetValue("inIDs", typeof(Dictionary<string, GameObject>));
		outIDs = (Dictionary<string, GameObject>)info.GetValue("outIDs", typeof(Dictionary<string, GameObject>));
		acceptInputTypes = (List<ClassTypeReference>)info.GetValue("acceptInputTypes", typeof(List<ClassTypeReference>));
		
		go.transform.localPosition = (Vector3)info.GetValue("localPos", typeof(Vector3));

		try {
			this.comment = info.GetString("comment");
		} catch(Exception e) {}
		try {
			this.minimized = info.GetBoolean("minimized");
		} catch(Exception e) {}
	}

	#endregion // end serialize/deserialize

	#region unity funcs and subInput handler

	/// <summary>
	/// If inIDs is already set, as after deserialization, setup stops early and neither builds new
	/// ids nor subscribes to OnTrigger; otherwise every port gets a GUID and the node listens for
	/// triggers.
	/// </summary>
	public virtual void Start() {
		
		
		// A node added in the editor keeps its height to come back to after a minimize.
		GetOriginalHeight();
		SaveOrigInPos();
		if(inIDs != null) {
			return;
		}
		inIDs = new Dictionary<string, GameObject>();
		outIDs = new Dictionary<string, GameObject>();
		foreach(GameObject g in inPuts) {
			AddInput(g);
		}
		foreach(GameObject g in outPuts) {
			AddOutput(g);
		}
		Controller.Instance.OnTrigger += Instance_OnTrigger;
	}

	protected void SaveOrigInPos () {
		StartCoroutine(saveOrigInPos());
	}

	/// <summary>
	/// Waits one frame so layout has placed the inputs before their anchored positions are
	/// captured.
	/// </summary>
	IEnumerator saveOrigInPos () {
		yield return null;
		origInPositions = new List<Vector2>();
		if(inPuts != null) {
			foreach(GameObject go in inPuts) {
				origInPositions.Add((go.transform as RectTransform).anchoredPosition);
			}
		}
	}

	/// <summary>
	/// Unsubscribes so the controller stops calling into this node; the null check covers the
	/// controller being gone first.
	/// </summary>
	internal void OnDestroy() {
        if (Controller.Instance != null)
			Controller.Instance.OnTrigger -= Instance_OnTrigger;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Controller triggers reach every subscribed node; only a node owning an input with this id
	/// reacts.
	/// </summary>
	void Instance_OnTrigger (string id) {
		if(GetInputs().Contains(id)) {
			Triggered(id);
		}
	}

	/// <summary>
	/// Every trigger resets both timers and the recognized flag, so a repeated trigger restarts
	/// timing. actionStarted is set for non-blacklisted actions and for waiters.
	/// </summary>
	public virtual void Triggered (string id) {
		// visual feedback/information for the user
		gameObject.GetComponent<Image>().color = new Color(57 / 255f, 190 / 255f, 187 / 255f, 200 / 255f);
		statusImg.color = Color.green;
		
		// reset recognition time
		actionRecognized = false;
		recognitionTimeOnAction = 0;
		
		// start time counting on this action
		spentTimeOnAction = 0;
		timeInUse = 0;
		
		// start this action
		if(!Blacklisted() || action.Contains("Waiter")) {
			actionStarted = true;
		}
	}

	public virtual void Deactivate () {
	}

	/// <summary>
	/// Substring match on action: names containing any of these words are kept out of the
	/// per-action statistic lists.
	/// </summary>
	bool Blacklisted () {
		return	action.Contains("Waiter") || action.Contains("GameObject") || action.Contains("Weld") || action.Contains("Led") || 
				action.Contains("Start") || action.Contains("Sound") || action.Contains("Move") || action.Contains("Belt") || 
				action.Contains("ShowHide") || action.Contains("Deactivate") || action.Contains("Script") || action.Contains("Collector");
	}

	/// <summary>
	/// Same list as Blacklisted plus Voice; Update skips all timing for these.
	/// </summary>
	bool CantRecognize () {
		return	action.Contains("Waiter") || action.Contains("GameObject") || action.Contains("Weld") || action.Contains("Led") ||
				action.Contains("Start") || action.Contains("Sound") || action.Contains("Move") || action.Contains("Belt") ||
				action.Contains("ShowHide") || action.Contains("Deactivate") || action.Contains("Script") || action.Contains("Collector") || action.Contains("Voice");
	}

	public virtual void Reset () {
	}

	public virtual void OutputAdded (string id) {
		
	}

	public virtual void InputAdded (string id) {
		
	}
	
	/// <summary>
	/// Deactivate runs first so subclasses can stop their work before the controller removes the
	/// node by its GameObject name.
	/// </summary>
	public virtual void Remove () {
		
		Deactivate();
		
		Controller.Instance.RemoveAction(gameObject.name);
	}
	
	#endregion

	#region input output area
	
	/// <summary>
	/// The id goes to the controller before stats are recorded, and spentTimeOnAction is reported
	/// as is, not reset. With taktTime 30 and spentTimeOnAction 42, 12 is added to PenaltyList and
	/// FailedTakt is set in Exam mode; a non-blacklisted action then also adds penaltyTime as a
	/// second entry, while a waiter records only ActionCompleted and the takt check.
	/// </summary>
	public void TriggerOutput(string id) {

		Stopwatch recognitionStopwatch = new Stopwatch();
		recognitionStopwatch.Start();

		// reseting visual feedback/information for user 
		gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
		statusImg.color = Color.red;

		// finish this action
		Controller.Instance.Trigger(id);
		actionStarted = false;

		// Following stops only when the outgoing id differs from the first input key and the
		// action is not blacklisted.
		if(id != GetInput() && !Blacklisted()) {
			FollowMe.Instance?.StopFollowing();
		}

		if(!Blacklisted() || action.Contains("Waiter")) {
			SavedUser.instance.ActionCompleted(action, spentTimeOnAction, recognitionTimeOnAction, penaltyTime, name, comment, taktTime);
			if(taktTime > 0 && spentTimeOnAction > taktTime) {
				if(MiscLogicManager.instance.mode == MiscLogicManager.CurrentMode.Exam)
					FailedTakt = true;

				UserStatManager.instance.PenaltyList.Add(spentTimeOnAction - taktTime);
			}
			if(!Blacklisted()) {
				UserStatManager.instance.RecognitionList.Add(recognitionTimeOnAction);
				UserStatManager.instance.TimeSpendList.Add(spentTimeOnAction);
				UserStatManager.instance.PenaltyList.Add(penaltyTime);
			}
		}
	}

	/// <summary>
	/// The port is renamed and tagged with its GUID key so it can later be found by name and tag.
	/// </summary>
	public void AddInput(GameObject go) {
		string id = Guid.NewGuid().ToString();
		this.inIDs.Add(id, go);
		go.name = id;
		go.tag = "ACTION_INPUT";
	}

	/// <summary>
	/// Returns the first key, or null when there are no inputs or inIDs is unset.
	/// </summary>
	public string GetInput() {
		try {
			return inIDs.Keys.ToList()[0];
		} catch(Exception e)  {
			return null;
		}
	}
	
	public string GetInput(int index) {
		try {
			return inIDs.Keys.ToList()[index];
		} catch(Exception e)  {
			return null;
		}
	}

	/// <summary>
	/// Removes connections one at a time until none end at this id. The dictionary entry is removed
	/// last because the two lines before it look the port up through it.
	/// </summary>
	public void RemoveInput(string id) {
		
		while(Controller.Instance.HasConnectionByEndpoint(id)) {
			Controller.Instance.RemoveConnectionByEndPointId(id);
		}
		
		inPuts.Remove(inIDs[id]);
		DestroyImmediate(inIDs[id]);
		inIDs.Remove(id);
		// The saved positions are read again, so they line up with the inputs left.
		SaveOrigInPos();
		
	}

	/// <summary>
	/// Unlike inputs, outputs are not tagged; each gets a DrawLine component instead.
	/// </summary>
	public void AddOutput(GameObject go) {
		string id = Guid.NewGuid().ToString();
		this.outIDs.Add(id, go);
		go.name = id;
		go.AddComponent<DrawLine>();
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown id, unlike the index overloads of GetInput, which
	/// return null.
	/// </summary>
	public GameObject GetOutput(string id) {
		return outIDs[id];
	}

	public GameObject GetInput(string id) {
		return inIDs[id];
	}

	public List<string> GetOutputs() {
		return this.outIDs.Keys.ToList();
	}

	public List<string> GetInputs() {
		return this.inIDs.Keys.ToList();
	}

    #endregion

    #region mixed functionality

    /// <summary>
    /// True only when a non-empty list of accepted types is set; an empty or null list means no
    /// limit.
    /// </summary>
    public bool LimitInputTypes() {
		return acceptInputTypes != null && acceptInputTypes.Count > 0;
	}

	/// <summary>
	/// acceptInputTypes must be non-null here; LimitInputTypes tells whether it is set.
	/// </summary>
	public List<System.Type> GetAcceptedInputTypes() {
		List<System.Type> l = new List<System.Type>();
		foreach(ClassTypeReference ctr in acceptInputTypes) {
			l.Add(ctr.Type);
		}
		return l;
	}

	#endregion // mixed functionality

	#region unity funcs 2

	/// <summary>
	/// Recognition time grows until something sets actionRecognized, and spent time grows while
	/// actionStarted holds. Example: started at t = 0, recognized at t = 2 and output at t = 5
	/// gives recognition 2 and spent 5.
	/// </summary>
	internal void Update () {
		if(CantRecognize())
			return;
		
		// count recognition time for this action
		if(actionStarted && !actionRecognized) {
			recognitionTimeOnAction += Time.deltaTime;
		}
		
		// if we didnt start this action, why keep counting time?
		if(!actionStarted) { 
			return;
		}

		// else continue action spent timer
		spentTimeOnAction += Time.deltaTime;
	}

	#endregion
	
	#region comments

	public void ApplyComment () {
		StartCoroutine(LateCommentApply());
	}

	/// <summary>
	/// Waits a second before filling the comment UI; NodeComment is searched in inactive children
	/// too.
	/// </summary>
	IEnumerator LateCommentApply() {
		yield return new WaitForSeconds(1f);

		try {
			NodeComment commentCanvas = GetComponentInChildren<NodeComment>(true);
			if(commentCanvas) {
				commentCanvas.displayText.text = comment;
				commentCanvas.inputField.text = comment;
			}
		} catch(Exception e) {}
	}

	/// <summary>
	/// Forwards the trigger and stops the action without the colour reset or the stats of
	/// TriggerOutput.
	/// </summary>
	public void TriggerOut(string id) {
		Controller.Instance.Trigger(id);
		actionStarted = false;
	}

	#endregion // comment section

	/// <summary>
	/// Visible means in front of the camera (z &gt; 0) and strictly inside the 0..1 viewport on
	/// both axes; a missing tagged camera or a null object gives false.
	/// </summary>
	internal bool isInFieldOfView (GameObject interactedGO) {
		GameObject vrcamera = GameObject.FindWithTag("VRCamera");
		if(vrcamera == null) {
			return false;
		}

		Camera camera = vrcamera.GetComponent<Camera>();
		if (interactedGO != null) {
			Vector3 viewPos = camera.WorldToViewportPoint(interactedGO.transform.position);
			return viewPos.z > 0 && viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1;
		} 

		return false;
	}

    public virtual void OnPointerEnter(PointerEventData eventData) {

    }

    public virtual void OnPointerExit(PointerEventData eventData) {

    }
}

#region helper extension class

/// <summary>
/// Right and top are stored negated in offsetMax, so SetRight(rt, 10) sets offsetMax.x to -10.
/// </summary>
public static class RectTransformExtensions {
    public static void SetLeft(this RectTransform rt, float left) {
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    public static void SetRight(this RectTransform rt, float right) {
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    public static void SetTop(this RectTransform rt, float top) {
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    public static void SetBottom(this RectTransform rt, float bottom) {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    public static void SetHeight(this RectTransform rt, float height) {
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
    }
    public static void SetWidth(this RectTransform rt, float width) {
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }
}

#endregion
