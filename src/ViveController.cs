/*
 * Turns SteamVR controller input into editor and UI actions every frame. Update first records
 * which object a hand holds, then, inside one try block, it handles several inputs. A Teleport
 * release links the held object to its GameObjectAction row and PositionAction. Pinch, scroll and
 * snap-turn input go through the pointer of the hand that pressed. The menu buttons toggle the
 * hand menu and model browser. Two grabbing hands scale the held object. The pointers' hitVC
 * results, set in VivePointer.Update, are read here. chosedController persists between frames, so
 * a release acts through the pointer chosen at the press.
 */
using GILES;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Valve.VR;

public class ViveController : MonoBehaviour
{

    public Valve.VR.SteamVR_Action_Boolean grabGripAction = SteamVR_Input.GetAction<SteamVR_Action_Boolean>("GrabGrip");
    bool isGripping, isGameObject;
    public GameObject StageManagerCanvas;
    public GameObject StageManagerWindow;
    public GameObject Player;
    public GameObject HandMenu;
    public GameObject ModelBrowser;
    public GameObject Content, ScrollContent;
    public GameObject LineLeft, LineRight;
    public Controller Controller;
    /// <summary>
    /// Refetched from Content's children on each Teleport release and searched for the row that
    /// represents the held object.
    /// </summary>
    GameObjectAction[] GameObjectAction;
    GameObject SelectedGameObject;
    /// <summary>
    /// Output action of the matched row, or null. It is reset before each search so a link from an
    /// earlier release is not reused.
    /// </summary>
    GameObject ConnectedAction;
    GameObject touchedObject;

    public SteamVR_Action_Boolean gripButton;
    public GameObject LeftHandModelMask, RightHandModelMask, RightController, LeftController;
    public VivePointer vivePointer, vivePointerLeft;
    /// <summary>
    /// Pointer of the hand that last pressed pinch, scroll or snap turn. It is kept across frames
    /// so the pinch release uses the same pointer's latest hit.
    /// </summary>
    VivePointer chosedController;

    public GameObject CanvasSelector;
    public pb_StageManagerButton StgBtn;
    /// <summary>
    /// Edge flags: each is set on the first frame a hand holds something, so its start position is
    /// captured once per grab, and cleared when that hand lets go.
    /// </summary>
    bool isGrabbedRight, isGrabbedLeft;
    /// <summary>
    /// Last object held by either hand. It is not cleared on release, so it still refers to the
    /// previous object after both hands let go.
    /// </summary>
    GameObject attachedGameObject;
    bool isSelected;

    /// <summary>
    /// Position 1 belongs to hands[1] and position 2 to hands[0]; both are world positions taken
    /// when each grab begins.
    /// </summary>
    Vector3 initialHandPosition1, initialHandPosition2;
    Quaternion initialObjectRotation;
    /// <summary>
    /// Scale of the held object when hands[1] began its grab, the base that two-hand scaling
    /// multiplies.
    /// </summary>
    private Vector3 initialObjectScale;
    private Vector3 initialObjectDirection;
    private Valve.VR.InteractionSystem.Hand.AttachmentFlags initialAttachmentFlags;
    public bool twoHandGrab;
    private object objectToAttach;

    void Start()
    {
        // In SavedUser's editor mode the hand model masks are hidden once at start.
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.isEditor)
        {
            LeftHandModelMask.SetActive(false);
            RightHandModelMask.SetActive(false);
        }

    }

    /// <summary>
    /// Keeps the last object this collider touched; nothing clears it when contact ends.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject)
        {
            touchedObject = collision.gameObject;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Hands are checked in order 0 then 1, so when both hold objects, hands[1]'s object is the
        // one kept.
        if (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].currentAttachedObject)
        {
            attachedGameObject = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].currentAttachedObject;
        }

        if (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].currentAttachedObject)
        {
            attachedGameObject = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].currentAttachedObject;
        }

        try
        {
            if (SteamVR_Actions._default.Teleport.GetStateUp(SteamVR_Input_Sources.Any))
            {

                if (attachedGameObject)
                {
                    // Rows are fetched again on each release, so rows added or removed since the
                    // previous release are seen.
                    GameObjectAction = Content.GetComponentsInChildren<GameObjectAction>();
                    ConnectedAction = null;
                    foreach (var g in GameObjectAction)
                    {
                        Debug.Log(g.selectedHash);
                        // The first row whose object is the held one ends the loop, whether or not
                        // it has an output action, and only while isSelected is false.
                        if (attachedGameObject.gameObject == g.GetGameObject() && isSelected == false)
                        {
                            SelectedGameObject = g.GetGameObject();
                            if (g.GetOutputAction())
                            {
                                ConnectedAction = g.GetOutputAction();
                                break;
                            }
                            else
                            {
                                break;
                            }

                        }
                    }
                }
                if (!attachedGameObject)
                {
                    isSelected = false;
                }
                // The stored transform is refreshed only when the matched row had an output
                // action; that object must carry a PositionAction.
                if (SteamVR_Actions._default.Teleport.GetStateUp(SteamVR_Input_Sources.Any) && ConnectedAction)
                {

                    ConnectedAction.GetComponent<PositionAction>().FillCurrentTransform();
                }
            }


            #region VivePointerInteractions



            // A pinch press counts only while one of the line objects is active in the hierarchy.
            if ((SteamVR_Actions._default.GrabPinch.GetStateDown(SteamVR_Input_Sources.Any) && LineLeft.activeInHierarchy) || (SteamVR_Actions._default.GrabPinch.GetStateDown(SteamVR_Input_Sources.Any) && LineRight.activeInHierarchy))
            {
                // If both hands press in the same frame, the right-hand pointer wins because it is
                // assigned last.
                if (SteamVR_Actions._default.GrabPinch.GetStateDown(SteamVR_Input_Sources.LeftHand)) { chosedController = vivePointerLeft; }
                if (SteamVR_Actions._default.GrabPinch.GetStateDown(SteamVR_Input_Sources.RightHand)) { chosedController = vivePointer; }

                // On a ScreneCapture surface the press becomes MouseEvent.MouseDown; the cursor
                // position is set separately by VivePointer through MouseEvent.MoveMouse.
                if (chosedController.hitVC.collider.gameObject.GetComponent<ScreneCapture>())
                {
                    MouseEvent.MouseDown();
                }
            }

            float yAxis = SteamVR_Actions._default.Touch.GetAxis(SteamVR_Input_Sources.Any).y;
            if (((SteamVR_Action_In<SteamVR_Action_Boolean_Source_Map, SteamVR_Action_Boolean_Source>)SteamVR_Actions._default.Scroll).GetChanged(SteamVR_Input_Sources.Any))
            {
                if (((SteamVR_Action_In<SteamVR_Action_Boolean_Source_Map, SteamVR_Action_Boolean_Source>)SteamVR_Actions._default.Scroll).GetChanged(SteamVR_Input_Sources.LeftHand)) { chosedController = vivePointerLeft; }
                if (((SteamVR_Action_In<SteamVR_Action_Boolean_Source_Map, SteamVR_Action_Boolean_Source>)SteamVR_Actions._default.Scroll).GetChanged(SteamVR_Input_Sources.RightHand)) { chosedController = vivePointer; }
                if (chosedController.hitVC.collider.gameObject.GetComponent<ScreneCapture>())
                {
                    // The touch axis is scaled by 100 before the cast, so y = 0.3 sends 30.
                    MouseEvent.Scroll((uint)(yAxis * 100));
                }
            }

            // On release, a ScreneCapture hit gets a mouse-up and a VivePointerTarget hit gets a
            // click. The hit used is the pointer's latest raycast, not the one at the press.
            if ((SteamVR_Actions._default.GrabPinch.GetStateUp(SteamVR_Input_Sources.Any) && LineLeft.activeInHierarchy) || (SteamVR_Actions._default.GrabPinch.GetStateUp(SteamVR_Input_Sources.Any) && LineRight.activeInHierarchy))
            {
                if (chosedController.hitVC.collider.gameObject.GetComponent<ScreneCapture>())
                {
                    MouseEvent.Mouseup();
                }
                else if (chosedController.hitVC.collider.gameObject.GetComponent<VivePointerTarget>())

                {
                    chosedController.hitVC.collider.gameObject.GetComponent<VivePointerTarget>().OnPointerClick();
                }
                else
                {
                    chosedController.hitVC.collider.gameObject.GetComponent<VivePointerTarget>()?.OnPointerClick();
                }
            }


            if (SteamVR_Actions._default.SnapTurnDown.GetStateDown(SteamVR_Input_Sources.Any))
            {
                if (SteamVR_Actions._default.SnapTurnDown.GetStateDown(SteamVR_Input_Sources.LeftHand)) { chosedController = vivePointerLeft; }
                if (SteamVR_Actions._default.SnapTurnDown.GetStateDown(SteamVR_Input_Sources.RightHand)) { chosedController = vivePointer; }

                // The ScrollRect is looked up under the pointer's own object. Each press moves its
                // horizontal scrollbar by 0.05 of its range, so 20 presses cross it.
                if (chosedController.GetComponentInChildren<ScrollRect>())
                {
                    chosedController.GetComponentInChildren<ScrollRect>().horizontalScrollbar.value += 0.05f;
                }
            }


            if (SteamVR_Actions._default.SnapTurnUp.GetStateDown(SteamVR_Input_Sources.Any))
            {
                if (SteamVR_Actions._default.SnapTurnUp.GetStateDown(SteamVR_Input_Sources.LeftHand)) { chosedController = vivePointerLeft; }
                if (SteamVR_Actions._default.SnapTurnUp.GetStateDown(SteamVR_Input_Sources.RightHand)) { chosedController = vivePointer; }

                if (chosedController.GetComponentInChildren<ScrollRect>())
                {
                    // SnapTurnUp moves the same scrollbar back by 0.05.
                    chosedController.GetComponentInChildren<ScrollRect>().horizontalScrollbar.value -= 0.05f;
                }
            }

            #endregion

            // Each menu toggle returns at once, so grab tracking, selection and scaling are
            // skipped for that frame.
            if (SteamVR_Actions._default.Menu.GetStateUp(SteamVR_Input_Sources.RightHand))
            {
                if (HandMenu.activeInHierarchy == false)
                {
                    HandMenu.SetActive(true);
                    return;
                }
                else if (HandMenu.activeInHierarchy == true)
                {
                    HandMenu.SetActive(false);
                    return;
                }
            }

            if (SteamVR_Actions._default.Menu.GetStateUp(SteamVR_Input_Sources.LeftHand))
            {
                if (ModelBrowser.activeInHierarchy == false)
                {
                    ModelBrowser.SetActive(true);
                    return;
                }
                else if (ModelBrowser.activeInHierarchy == true)
                {
                    ModelBrowser.SetActive(false);
                    return;
                }
            }

            // attachedGameObject already holds hands[1]'s object from the top of this frame, so
            // its scale is captured together with the hand position.
            if (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].currentAttachedObject && isGrabbedRight == false)
            {
                initialHandPosition1 = (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1]).transform.position;
                initialObjectScale = attachedGameObject.transform.localScale;
                isGrabbedRight = true;
            }

            if (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].currentAttachedObject && isGrabbedLeft == false)
            {
                initialHandPosition2 = (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0]).transform.position;
                isGrabbedLeft = true;
            }

            if (!Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].currentAttachedObject)
            {
                isGrabbedRight = false;
            }

            if (!Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].currentAttachedObject)
            {
                isGrabbedLeft = false;
            }




            // The held object becomes the GILES selection before the selector button's click
            // handlers run, so those handlers see it.
            if (CanvasSelector.transform.GetChild(0).GetComponent<Button>() && SteamVR_Actions._default.GrabGrip.GetStateDown(SteamVR_Input_Sources.Any))
            {

                GILES.pb_Selection.SetSelection(attachedGameObject);
                CanvasSelector.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            }

            // While both hands hold objects, the scale is the right-grab scale times the ratio of
            // current hand distance to start distance. For example, hands 0.4 apart at the start
            // and 0.6 apart now give a ratio of 1.5, turning (1,1,1) into (1.5,1.5,1.5).
            if (Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].currentAttachedObject && Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].currentAttachedObject)
            {
                Vector3 initialLocalPosition1 = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].transform.localPosition;
                Vector3 initialLocalPosition2 = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].transform.localPosition;
                float initialDistance = Vector3.Distance(initialHandPosition1, initialHandPosition2);

                Vector3 hand1Position = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[1].transform.localPosition;
                Vector3 hand2Position = Player.GetComponent<Valve.VR.InteractionSystem.Player>().hands[0].transform.localPosition;
                float ratio = Vector3.Distance(hand1Position, hand2Position) / initialDistance;
                Vector3 updatedScale = new Vector3(ratio * initialObjectScale.x, ratio * initialObjectScale.y, ratio * initialObjectScale.z);
                attachedGameObject.transform.localScale = updatedScale;
            }
        }
        catch (Exception e)
        {
            // The error is logged and the next frame polls the input again.
            Debug.LogException(e);
        }


    }
}
