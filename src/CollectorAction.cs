/*
 * Collects the actions dropped into its slots, runs them when triggered and fires its own output
 * once all of them have reported back. Triggered builds the run's child list on its first call. It
 * then either starts one non-GameObject child per call (inOrder) or starts every child at once,
 * counting calls in finishedCount until the total is reached. Reset then returns the counters to
 * their Start values for the next run. With Welding on, Reparent parents the objects returned by
 * the GameObject actions under the first of them; GetObjectData saves slot contents, size and
 * flags, and after loading SetTheChildren and MoveTheChildren rebuild the slots and drop the saved
 * actions back in.
 */
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using GILES;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;

public class CollectorAction : ActionObject, ISerializable
{
    private GameObject inGO;
    private int ChildIndex;


    private List<GameObject> inputs;
    /// <summary>
    /// Keyed by the id passed to Triggered; Reset sets every value to false but keeps the keys.
    /// </summary>
    private Dictionary<string, bool> inputStatus;
    internal int savedInputCount = 0;
    private List<GameObject> inputsList;
    public GameObject SlotHolder;
    /// <summary>
    /// Holds whichever collector ran Start last, so with several collectors it refers to only one
    /// of them.
    /// </summary>
    public static CollectorAction _Instance;
    public GameObject ActionSlot;
    public GameObject GameObjectSlot;
    private ReferenceSaver[] ActionChildren;
    private ReferenceSaver[] GameObjectChildren;
    ActionObject[] ActionSlotChildren;

    bool firstTriggered = true;
    int childCount;

    public int ActionChildCount = 0;
    public bool inOrder = false;
    internal bool Welding = false;
    public AddItems addItems;

    private string line;

    private int startedCount;
    private int finishedCount;
    private float width;
    private float height;
    public Toggle toggle;
    public Toggle weldToggle;

    /// <summary>
    /// Awake runs before any Start, so the action string is set before other code reads it; for
    /// this class it is "CollectorAction".
    /// </summary>
    private void Awake()
    {
        action = GetType().Name;
    }
    private void Start()
    {
        base.Start();
        inputStatus = new Dictionary<string, bool>();
        originalParents = new List<Transform>();
        // The run counters are set to the same values Reset uses, so the first trigger behaves
        // like the start of any later run.
        _Instance = this;
        inputsList = new List<GameObject>();
        firstTriggered = true;
        startedCount = 0;
        finishedCount = -1;
    }

    public void Order(bool newValue)
    {
        inOrder = newValue;
    }

    public void Weld(bool newWeldValue)
    {
        Welding = newWeldValue;
    }

    public override void Triggered(string id) {

        // CountChildWithComponent below overwrites this array with the same unfiltered set of
        // every ActionObject under ActionSlot.
        ActionSlotChildren = ActionSlot.GetComponentsInChildren<ActionObject>();
       
        childCount = CountChildWithComponent();

        // When welding with a GameObject action inside the action slot, the whole counting path is
        // skipped: the coroutine welds at the end of the frame and fires the output, and Reset is
        // not called here.
        if (Welding && ActionSlot.GetComponentInChildren<GameObjectAction>())
        {//Reparent while the GO is still at its original position
            StartCoroutine(LateReparent());
            return;
        }

        if (firstTriggered)
        {
            // The list of collected children is built on the first trigger of each run; its count
            // sets how many calls complete a run in parallel mode.
            foreach (Transform child in ActionSlot.transform)
            {
                if (child.GetComponentInChildren<ActionObject>())
                {
                    inputsList.Add(child.GetComponentInChildren<ActionObject>().gameObject);
                }
            }
        }

        if (inOrder)
        {
            // Only in ordered mode are GameObject actions filtered out, so the array index matches
            // startedCount, which counts the same non-GameObject children as childCount.
            ActionSlotChildren = ActionSlot.GetComponentsInChildren<ActionObject>().Where(x => !x.action.Contains("GameObject")).ToArray();
            if (firstTriggered) //first time don't increment, trigger the next input of the first child.
            {
                base.Triggered(id);
                firstTriggered = false;
            }

            if (startedCount < childCount)
            {
                // In order mode, each call starts the next non-GameObject child through its second
                // input; startedCount counts how many have been started, so calls beyond childCount only
                // record status and advance finishedCount.
                Controller.Instance.DirektTrigger(ActionSlotChildren[startedCount].inPuts[1].name);
                startedCount++;
            }
            inputStatus[id] = true;

            finishedCount++;
            // finishedCount starts at -1, so the output fires on call number childCount + 1: one call for
            // the collector's own input plus one per started child. With 3 children, the fourth
            // increment (finishedCount = 3) fires.
            if (finishedCount == childCount)
            {
                TriggerOutput(outPuts[0].name);

                // In these two modes the weld happens after the output fires, unlike LateReparent,
                // which welds first.
                if (Welding && !ActionSlot.GetComponentInChildren<GameObjectAction>())
                {//Reparent
                    Reparent();
                }

                Reset();
            }
        }

        if (!inOrder)
        {


            if (firstTriggered) //first time don't increment, trigger the next input of the first child.
            {
                base.Triggered(id);
                firstTriggered = false;
                // Here ActionSlotChildren is the unfiltered array from CountChildWithComponent, so
                // every ActionObject under the slot, GameObject actions included, is started
                // through its second input on the first call.
                foreach (ActionObject actionObject in ActionSlotChildren)
                {
                    Controller.Instance.DirektTrigger(actionObject.inPuts[1].name);
                }
            }
            inputStatus[id] = true;

            finishedCount++;
            // inputsList has one entry per slot that holds an action, so with 3 filled slots the
            // first call leaves finishedCount at 0 and the fourth call brings it to 3 and fires.
            if (finishedCount == inputsList.Count)
            {
                TriggerOutput(outPuts[0].name);

                if (Welding && !ActionSlot.GetComponentInChildren<GameObjectAction>())
                {//Reparent
                    Reparent();
                }

                Reset();
            }

        }
    }

    /// <summary>
    /// Waiting for the end of the frame lets the triggered GameObject action move its object before
    /// the welding uses its position.
    /// </summary>
    private IEnumerator LateReparent()
    {
        yield return new WaitForEndOfFrame(); //Let GameObject move to new position
        Reparent();

        TriggerOutput(outPuts[0].name);
    }

    internal void Reparent()
    {
        // A null result, from a lookup that threw, skips the weld entirely; with fewer than two
        // objects there is nothing to attach.
        GameObject[] physicalObjects = GetGOs();

        if (physicalObjects != null && physicalObjects.Length > 1)
        {
            // The first object becomes the anchor and is remembered as weldedGO; each other object
            // keeps its world pose because SetParent is called with worldPositionStays true.
            Transform mainParent = physicalObjects[0].transform;
            weldedGO = physicalObjects[0];
            for (int x = 1; x < physicalObjects.Length; x++)
            {
                if (physicalObjects[x] != null)
                {
                    // Each previous parent is stored in originalParents, in the same order as the
                    // objects, before the new parent is set.
                    originalParents.Add(physicalObjects[x].transform.parent);
                    physicalObjects[x].transform.SetParent(mainParent, true);
                }
            }
        }

    }

    private GameObject[] GetGOs()
    {
        try
        {
        List<string> testNames = new List<string>();
        // Searches the whole SlotHolder, not only GameObjectSlot, for GameObject actions.
        GameObjectAction[] goActions = SlotHolder.GetComponentsInChildren<GameObjectAction>();

        foreach (GameObjectAction goa in goActions)
        {
            testNames.Add(goa.name);
        }

        List<GameObject> physicalGameObjects = new List<GameObject>();

        foreach (GameObjectAction goa in goActions)
            {
                physicalGameObjects.Add(goa.GetGameObject());
                // Reading the name throws when GetGameObject returned null, and the catch turns
                // that into a null result for the whole array.
                _ = goa.GetGameObject().name;
        }

        return physicalGameObjects.ToArray();

        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Counts ActionObjects anywhere under ActionSlot whose action string does not contain
    /// "GameObject", and stores the full unfiltered array in ActionSlotChildren as a side effect.
    /// </summary>
    private int CountChildWithComponent()
    {
        int count = 0;
        ActionSlotChildren = ActionSlot.GetComponentsInChildren<ActionObject>();
        foreach (ActionObject actionObject in ActionSlotChildren)
            if (!actionObject.action.Contains("GameObject"))
            {
                count++;
            }

        return count;
    }

    public override void Reset()
    {
        base.Reset();
        // The keys are copied first so the loop can write values without changing the collection
        // it enumerates.
        foreach (var input in inputStatus.Keys.ToList())
        {
            inputStatus[input] = false;
        }
        // The next trigger starts a new run, as after Start.
        inputsList.Clear();
        firstTriggered = true;
        startedCount = 0;
        finishedCount = -1;
    }

    //For loading a save

    public void SetTheChildren()
    {
        Debug.Log(this.gameObject.name);
        // Starts at 1, so a saved count of 3 adds two slots, each after one frame's delay through
        // addItems.
        for (int i = 1; i < ActionChildCount; i++)
        {
            StartCoroutine(LoadChildren());
        }
    }

    public void MoveTheChildren()
    {
        // GetComponentInParent checks this GameObject first, so collector is normally this object;
        // rt is cached here because Parenting resizes it when isSmall is set.
        collector = this.gameObject.GetComponentInParent<CollectorAction>().gameObject;
        rt = (RectTransform)collector.transform;
        width = rt.rect.width;
        height = rt.rect.height;


        // One coroutine per saved slot index, from 0 to ActionChildCount minus 1, each filling the
        // ActionSlot child with that index.
        for (int i = 0; i < ActionChildCount; i++)
        {
            StartCoroutine(Parenting(i));
        }
    }

    private IEnumerator LoadChildren()
    {
        yield return null;
        addItems._AddButton();
    }

    public List<string> ActionChildrenList = new List<string>();
    public List<string> GameObjectChildrenList = new List<string>();

    private List<string> GameObjectConnectionList = new List<string>();
    private List<string> ActionConnectionList = new List<string>();

    private IEnumerator Parenting(int slotIndex)
    {
        // Waits at least six frames and holds for as long as the loading screen is shown, so the
        // saved actions and their connections exist before they are looked up by id.
        for (int i = 0; i < 5; i++)
        {
            yield return null;

            while (LoadingManager.instance.isLoading) //Wait until the loading screen is gone
            {
                yield return null;
            }
        }
        yield return null;


        Debug.Log(slotIndex);
        Transform Child = ActionSlot.transform.GetChild(slotIndex);
        ReferenceSaver Parent = Child.GetComponent<ReferenceSaver>();

        // An empty string marks a slot that was empty when saved, so nothing is dropped there.
        if (ActionChildrenList[slotIndex] != "")
        {
            GameObject ActionGO = Controller.Instance.GetActionById(ActionChildrenList[slotIndex]).gameObject;
            var outPutAction = ActionGO.GetComponent<MouseDragBehaviour>();
            DropArea ActionDropArea = ActionSlot.transform.GetChild(slotIndex).GetComponentInChildren<DropArea>();
            ActionDropArea.Drop(outPutAction);




            ActionConnectionList = Controller.Instance.GetOutputConnectionsToObject(ActionGO.name);
            // Only the first output connection of the action is used; its target is moved along
            // with the action so that both sit under the slot.
            GameObject ActionTargetAction = ActionGO.transform.parent.Find(ActionConnectionList[0]).gameObject;


            outPutAction.transform.parent = ActionDropArea.transform.parent;
            ActionTargetAction.transform.parent = ActionDropArea.transform.parent;

            // Reserved marks the drop area as filled, and the connection line is hidden because
            // the action now sits inside the collector.
            ActionDropArea.gameObject.AddComponent<Reserved>();
            ActionTargetAction.GetComponent<UILineRenderer>().enabled = false;

            ActionGO.transform.localPosition = new Vector3(0, -125f, 0);
            ActionGO.transform.localScale = Vector3.one;
        }

        // The same slot index is used for both lists, so the i-th GameObjectSlot entry is paired
        // with the i-th ActionSlot child and its ReferenceSaver.
        if (GameObjectChildrenList[slotIndex] != "")
        {
            Child.transform.Find("ExtendGO").gameObject.SetActive(true);
            GameObject GameObjectGO = Controller.Instance.GetActionById(GameObjectChildrenList[slotIndex]).gameObject;
            GameObjectConnectionList = new List<string>();
            GameObjectConnectionList = Controller.Instance.GetOutputConnectionsToObject(GameObjectGO.name);
            GameObject GameObjectTargetAction = GameObjectGO.transform.parent.Find(GameObjectConnectionList[0]).gameObject;
            var GuideGODragBehaviour = GameObjectGO.GetComponent<MouseDragBehaviour>();
            DropArea GOInputArea = Parent.Reference.GetComponentInChildren<DropArea>();
            GOInputArea.Drop(GuideGODragBehaviour);
            FullCircle(GOInputArea);

            GuideGODragBehaviour.transform.parent = GOInputArea.transform.parent;
            GuideGODragBehaviour.transform.localScale = Vector3.one;
            GuideGODragBehaviour.transform.localPosition = Vector3.zero;
            GameObjectTargetAction.transform.parent = GOInputArea.transform.parent;
            GOInputArea.gameObject.AddComponent<Reserved>();
        }

        // A collapsed collector hides its slots by scaling them to zero and shrinks to 200 by 200,
        // the width GetObjectData tests when it sets isSmall.
        if (isSmall)
        {
            ActionSlot.transform.localScale = new Vector3(0, 0, 0);
            GameObjectSlot.transform.localScale = new Vector3(0, 0, 0);
            addItems.transform.localScale = new Vector3(0, 0, 0);
            rt.sizeDelta = new Vector2(200, 200);

            addItems.Count.SetActive(true);
            ActionCount = 0;
            ActionSlotChildren = ActionSlot.GetComponentsInChildren<ActionObject>();
            // The number shown in the collapsed view is the count of ActionObjects under
            // ActionSlot, GameObject actions included.
            foreach (ActionObject actionObject in ActionSlotChildren)
            {
                if (actionObject.GetComponent<ActionObject>())
                {
                    ActionCount++;
                }
            }
            addItems.textfield.text = ActionCount.ToString();
        }

        // The toggles are set from the restored flags so that the UI matches the loaded inOrder
        // and Welding values.
        if (inOrder)
        {
            toggle.GetComponent<Toggle>().isOn = true;
        } else
        {
            toggle.GetComponent<Toggle>().isOn = false;
        }

        if (Welding) {
            weldToggle.GetComponent<Toggle>().isOn = true;
        } else
        {
            weldToggle.GetComponent<Toggle>().isOn = false;
        }
    }

    //SAVING AND LOADING
    public bool isSmall = false;

    private GameObject collector;
    private RectTransform rt;

    public Vector2 OriginalSize = new Vector2();
    public int ActionCount = new int();

    private GameObject weldedGO;
    private List<Transform> originalParents;


    public override void OutputAdded(string id)
    {
        base.OutputAdded(id);
    }

    public override void InputAdded(string id)
    {
        base.InputAdded(id);
        // Records the input whose name matches id in inGO, stopping at the first match; an id that
        // matches no input leaves inGO unchanged.
        foreach (GameObject iPut in inPuts)
        {
            if (iPut.name == id) {
                inGO = iPut;
                return;
            }
        }
    }

    /// <summary>
    /// Swaps the extend button image under the drop area's referenced slot to the closed reticle
    /// sprite loaded from Resources.
    /// </summary>
    public void FullCircle(DropArea dropArea) //Completes the circle image
    {
        Sprite sprite = Resources.Load<Sprite>("T_ReticleClosed");
        dropArea.transform.parent.GetComponent<ReferenceSaver>().Reference.transform.Find("ExtendGO").transform.Find("ExtendButton").gameObject.GetComponent<Image>().sprite = sprite;
    }

    public CollectorAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The "childCount" key holds ActionChildCount, the number of slots, and not the childCount
        // field used during a run.
        this.ActionChildCount = info.GetInt32("childCount");
        this.ActionChildrenList = (List<string>)info.GetValue("actionchildren", typeof(List<string>));
        this.GameObjectChildrenList = (List<string>)info.GetValue("gameobjectchildren", typeof(List<string>));
        this.isSmall = info.GetBoolean("size");
        this.OriginalSize = (Vector2)info.GetValue("sizedelta", typeof(Vector2));
        this.inOrder = info.GetBoolean("inorder");
        this.Welding = info.GetBoolean("welding");
    }

    //SAVING AND LOADING
    public new void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        collector = this.gameObject.GetComponentInParent<CollectorAction>().gameObject;
        rt = (RectTransform)collector.transform;
        width = rt.rect.width;
        height = rt.rect.height;
        OriginalSize = addItems.OriginalSize;
        // A width of exactly 200 is the collapsed size set in Parenting, so it is saved as the
        // small state.
        if (width == 200) {
            isSmall = true;
        } else
        {
            isSmall = false;
        }

        ActionChildrenList = new List<string>();
        GameObjectChildrenList = new List<string>();
        // Empty slots are counted too; each adds an empty string below so that list positions line
        // up with slot positions when loading.
        ActionChildCount = ActionSlot.transform.childCount;


        base.GetObjectData(info, context);
        foreach (Transform child in ActionSlot.transform)
        {
            if (child.GetComponentInChildren<ActionObject>())
            {
                ActionChildrenList.Add(child.GetComponentInChildren<ActionObject>().name);
            }
            else
            {
                ActionChildrenList.Add("");
            }
        }
        foreach (Transform child in GameObjectSlot.transform)
        {
            if (child.GetComponentInChildren<ActionObject>())
            {
                GameObjectChildrenList.Add(child.GetComponentInChildren<ActionObject>().name);
            }
            else
            {
                GameObjectChildrenList.Add("");
            }
        }
        // These keys must match the ones the serialization constructor reads.
        info.AddValue("childCount", ActionChildCount);
        info.AddValue("size", isSmall);
        info.AddValue("actionchildren", ActionChildrenList);
        info.AddValue("gameobjectchildren", GameObjectChildrenList);
        info.AddValue("sizedelta", OriginalSize);
        info.AddValue("inorder", inOrder);
        info.AddValue("welding", Welding);
    }
}
