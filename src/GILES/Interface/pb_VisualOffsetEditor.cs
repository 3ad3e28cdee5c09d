/*
 * Component editor that adds buttons for editing a selected object's right- or left-hand grab pose
 * with a hand model. A button checks the hand prefab, the selection and its scale, then starts
 * SpawnHand. SpawnHand places the hand at the pose stored in the object's OffsetHolder and calls
 * PrepareScene. PrepareScene swaps to the offset-editor canvas and selects the attach point.
 * Saving or deselecting calls ExitOffsetEditor, which hands over to MiscLogicManager.
 * ActualExitSave writes the attach point's local pose back and restores the canvases. The private
 * fields carry this state between the steps.
 */
using GILES;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GILES.Interface
{
public class pb_VisualOffsetEditor : pb_ComponentEditor
{
    private VisualOffset _vo;
    private OffsetHolder offsetHolder;
    private GameObject canvasGo;
    private Canvas canvas;
    private Canvas canvasOffsetEditor;
    private Button saveBtn;
    private GameObject handPrefab;
    private GameObject leftHandPrefab;
    private GameObject handInstance;
    /// <summary>
    /// The object being edited, taken from the selection when a button is pressed; the attach point
    /// is parented under it.
    /// </summary>
    private GameObject objectToGrab;
    private Transform attachPoint;
    /// <summary>
    /// Set by SpawnHand and read in ActualExitSave to choose between the left and the right
    /// OffsetHolder fields.
    /// </summary>
    private bool editingLeft;


    /// <summary>
    /// Builds one horizontal row, at least 32 high, holding two buttons. Each button is an Image
    /// and Button plus a child Text, with the sprite copied from the scene object named SaveButton.
    /// </summary>
    protected override void InitializeGUI()
    {
        _vo = (VisualOffset)target;

        pb_GUIUtility.AddVerticalLayoutGroup(gameObject);

        /////////////////////
        ////edit Left off
        GameObject horizontalParent = new GameObject("HorizontalParent");
        horizontalParent.AddComponent<HorizontalLayoutGroup>();
        var layoutElementHorizParent = horizontalParent.AddComponent<LayoutElement>();
        layoutElementHorizParent.minHeight = 32;
        horizontalParent.transform.SetParent(this.transform);

        //button without text:
        GameObject menuItemGo = new GameObject("ClickButton");
        Image buttonImg = menuItemGo.AddComponent<Image>();
        Button button = menuItemGo.AddComponent<Button>();

        //text:
        GameObject labelGo = new GameObject("LabelGO");
        var txt = labelGo.AddComponent<Text>();
        labelGo.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 14);

        // Uses the operating system's Arial; best fit lets the text shrink or grow up to size 16
        // inside its 65 by 14 box.
        txt.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
        txt.alignment = TextAnchor.MiddleCenter;
        txt.text = Macro.T("Edit Left offset");
        txt.color = Color.white;
        txt.resizeTextForBestFit = true;
        txt.resizeTextMaxSize = 16;

        labelGo.transform.SetParent(menuItemGo.transform);

        //button image:
        buttonImg.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
        buttonImg.type = Image.Type.Sliced;
        // Alpha of 40/255 makes the button background faint.
        buttonImg.color = new Color(255, 255, 255, 40/255f);

        //button group parent:
        menuItemGo.transform.SetParent(horizontalParent.transform);

        //clickButton logic:
        button.onClick.AddListener(EnterLeftOffsetEditor);


        /////////////////////
        ////edit normal off
        //button without text:
        GameObject menuItemGo2 = new GameObject("ClickButton");
        Image buttonImg2 = menuItemGo2.AddComponent<Image>();
        Button button2 = menuItemGo2.AddComponent<Button>();


        //text:
        GameObject labelGo2 = new GameObject("LabelGO");
        var txt2 = labelGo2.AddComponent<Text>();
        labelGo2.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 14);

        txt2.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
        txt2.alignment = TextAnchor.MiddleCenter;
        txt2.text = Macro.T("Edit Right offset");
        txt2.color = Color.white;
        txt2.resizeTextForBestFit = true;
        txt2.resizeTextMaxSize = 16;

        labelGo2.transform.SetParent(menuItemGo2.transform);

        //button image:
        buttonImg2.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
        buttonImg2.type = Image.Type.Sliced;
        buttonImg2.color = new Color(255, 255, 255, 40/255f);

        //button group parent:
        menuItemGo2.transform.SetParent(horizontalParent.transform);

        button2.onClick.AddListener(EnterOffsetEditor);

        // A missing prefab yields null here; the Enter methods check for it before spawning.
        handPrefab = Resources.Load("OffsetEditorHand_WebGL") as GameObject;
        leftHandPrefab = Resources.Load("OffsetEditorLeftHand_WebGL") as GameObject;
    }

    /// <summary>
    /// Refuses to start without the right-hand prefab or a selected object, or if any scale axis of
    /// the object is zero.
    /// </summary>
    void EnterOffsetEditor()
    {
        if (handPrefab == null)
        {
            Debug.LogError("couldn't find glove, offset editor cannot be entered");
            return;
        }

        objectToGrab = pb_Selection.activeGameObject;
        if (objectToGrab == null)
        {
            Debug.LogError("no selected object, offset editor cannot be entered");
            return;
        }

        var objScale = objectToGrab.transform.localScale;
        if (objScale.x == 0 || objScale.y == 0 || objScale.z == 0)
        {
            Debug.LogError("object has at least one scale component set to 0, offset editor cannot be entered");
            return;
        }

        // The OffsetHolder supplies the starting pose and later receives the edited one.
        offsetHolder = objectToGrab.GetComponent<OffsetHolder>();

        StartCoroutine(SpawnHand());
    }

    /// <summary>
    /// Same checks as EnterOffsetEditor, but using the left-hand prefab and SpawnHand(true).
    /// </summary>
    void EnterLeftOffsetEditor()
    {
        if (leftHandPrefab == null)
        {
            Debug.LogError("couldn't find glove, offset editor cannot be entered");
            return;
        }

        objectToGrab = pb_Selection.activeGameObject;
        if (objectToGrab == null)
        {
            Debug.LogError("no selected object, offset editor cannot be entered");
            return;
        }

        var objScale = objectToGrab.transform.localScale;
        if (objScale.x == 0 || objScale.y == 0 || objScale.z == 0)
        {
            Debug.LogError("object has at least one scale component set to 0, offset editor cannot be entered");
            return;
        }

        offsetHolder = objectToGrab.GetComponent<OffsetHolder>();

        StartCoroutine(SpawnHand(true));
    }

    /// <summary>
    /// Runs at the end of SpawnHand. It hides the scene's Canvas and shows Canvas_OffsetEditor,
    /// whose first child Button becomes the exit. It then makes the attach point the only
    /// selection, so removing it from the selection also exits.
    /// </summary>
    void PrepareScene()
    {
        canvasGo = GameObject.Find("Canvas");
        canvas = canvasGo.GetComponent<Canvas>();
        canvas.enabled = false;

        GameObject canvasPrefab = GameObject.Find("Canvas_OffsetEditor");
        canvasOffsetEditor = canvasPrefab.GetComponent<Canvas>();
        canvasOffsetEditor.enabled = true;

        saveBtn = canvasPrefab.GetComponentInChildren<Button>();
        if (saveBtn == null)
        {
            Debug.Log("save btn not found");
        }
        // ExitOffsetEditor removes this listener again, so repeated sessions don't stack it.
        saveBtn.onClick.AddListener(ExitOffsetEditor);

        pb_Selection.Clear();
        pb_Selection.SetSelection(attachPoint.gameObject);
        pb_Selection.AddOnRemovedFromSelectionListener(OnRemovedFromSelection);
    }

    /// <summary>
    /// Waits one frame between each reparenting or pose step.
    /// </summary>
    IEnumerator SpawnHand(bool left = false)
    {
        editingLeft = left;

        handInstance = Instantiate<GameObject>(left ? leftHandPrefab : handPrefab, Vector3.zero, default(Quaternion), null);
        yield return null;

        attachPoint = handInstance.transform.Find("AttachPoint");
        // Detaches AttachPoint while keeping its world pose, then hangs the hand under it so that
        // moving the point moves the hand.
        attachPoint.transform.SetParent(null, true);

        yield return null;

        handInstance.transform.SetParent(attachPoint, true);

        yield return null;

        // Keeps the world pose when parenting under the object, then overwrites the local pose
        // with the stored offset and Euler rotation.
        attachPoint.transform.SetParent(objectToGrab.transform, true);

        yield return null;

        attachPoint.transform.localPosition = left ? offsetHolder.LeftOffset : offsetHolder.Offset;
        attachPoint.transform.localRotation = left ? Quaternion.Euler(offsetHolder.LeftRotation) : Quaternion.Euler(offsetHolder.Rotation);


        yield return null;

        var attachScale = attachPoint.transform.localScale;
        // A non-uniform parent scale shows up here. For example, under (1,2,1) the local scale
        // becomes about (1,0.5,1). The point is then unparented and reset to scale 1, and stays
        // unparented until ActualExitSave parents it again.
        if (attachScale.x != attachScale.y || attachScale.x != attachScale.z)
        {
            attachPoint.transform.SetParent(null, true);

            yield return null;

            attachPoint.transform.localScale = new Vector3(1, 1, 1);

            yield return null;
        }

        PrepareScene();
    }

    /// <summary>
    /// Inspector buttons that run SpawnHand's first steps for the right hand one at a time, in
    /// order 1 to 5. They skip the checks, the frame waits, the scale fix and PrepareScene.
    /// </summary>
    [Button]
    void slowspawn1()
    {
        objectToGrab = pb_Selection.activeGameObject;

        offsetHolder = objectToGrab.GetComponent<OffsetHolder>();
        handInstance = Instantiate<GameObject>(handPrefab, Vector3.zero, default(Quaternion), null);
    }

    [Button]
    void slowspawn2()
    {
        attachPoint = handInstance.transform.Find("AttachPoint");
        attachPoint.transform.SetParent(null, true);

    }

    [Button]
    void slowspawn3()
    {

        handInstance.transform.SetParent(attachPoint, true);

    }

    [Button]
    void slowspawn4()
    {

        attachPoint.transform.SetParent(objectToGrab.transform, true);

    }

    [Button]
    void slowspawn5()
    {
        attachPoint.transform.localPosition = offsetHolder.Offset;
        attachPoint.transform.localRotation = Quaternion.Euler(offsetHolder.Rotation);
    }

    /// <summary>
    /// Unhooks both exit triggers first, so neither the save button nor a later deselection calls
    /// this again. It then passes the session state to MiscLogicManager.OffsetEditorHelper.
    /// </summary>
    private void ExitOffsetEditor()
    {
        saveBtn.onClick.RemoveListener(ExitOffsetEditor);
        pb_Selection.instance.OnRemovedFromSelection -= OnRemovedFromSelection;

        MiscLogicManager.instance.OffsetEditorHelper(attachPoint, objectToGrab, offsetHolder, canvas, canvasOffsetEditor, editingLeft);
    }

    /// <summary>
    /// Parents the attach point under the object, keeping its world pose, and waits a frame. It
    /// stores the local position and Euler rotation into the left or right fields according to
    /// editingLeft. Destroying the attach point also destroys the hand parented under it.
    /// </summary>
    IEnumerator ActualExitSave()
    {
        attachPoint.SetParent(objectToGrab.transform, true);

        yield return null;

        if (editingLeft)
        {
            offsetHolder.LeftOffset = attachPoint.localPosition;
            offsetHolder.LeftRotation = attachPoint.localRotation.eulerAngles;
        }
        else
        {
            offsetHolder.Offset = attachPoint.localPosition;
            offsetHolder.Rotation = attachPoint.localRotation.eulerAngles;
        }

        if (attachPoint.gameObject != null)
            Destroy(attachPoint.gameObject);

        pb_Selection.Clear();

        canvas.enabled = true;
        canvasOffsetEditor.enabled = false;
    }

    /// <summary>
    /// Any removal from the selection ends the session the same way the save button does.
    /// </summary>
    private void OnRemovedFromSelection(IEnumerable<GameObject> selection)
    {
        ExitOffsetEditor();
    }

}
}
