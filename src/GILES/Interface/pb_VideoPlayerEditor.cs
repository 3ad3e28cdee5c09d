/*
 * Builds an inspector panel for a VideoPlayer: a vertical stack holding a row of Play, Pause and
 * Stop buttons above an Enabled toggle. InitializeGUI casts the edited target to VideoPlayer and
 * keeps it in _vp, which the three click handlers and the toggle's getter and setter all read
 * afterwards. Each button is assembled in code from an Image background, a Button and a child Text
 * label, and borrows its sprite from a scene object named SaveButton.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using Vectrosity;


namespace GILES.Interface{
/// <summary>
/// Editor panel whose GUI is created entirely in code inside InitializeGUI rather than from a
/// prefab.
/// </summary>
public class pb_VideoPlayerEditor : pb_ComponentEditor
    {

        /// <summary>
        /// Set once in InitializeGUI; the button handlers and toggle lambdas read it only after
        /// that, when clicked or refreshed.
        /// </summary>
        VideoPlayer _vp;





/// <summary>
/// Creates every child of this panel; the order of SetParent calls below decides the top-to-bottom
/// order in the vertical layout.
/// </summary>
protected override void InitializeGUI(){
// Explicit cast, so a target of any other type throws here before any UI is built.
_vp = (VideoPlayer)target;
pb_GUIUtility.AddVerticalLayoutGroup(gameObject);

        // Inspector for bool values, fetched now but parented only after the button row so that it
        // sits below it.
        var _toggleInspector = pb_InspectorResolver.GetInspector(typeof(bool));

//add buttons for play, pause and stop
        var horizontalEmpty = new GameObject("HorizontalParent");
                    horizontalEmpty.AddComponent<HorizontalLayoutGroup>();
                    var elHorParent = horizontalEmpty.AddComponent<LayoutElement>();
                    // Gives the row a fixed minimum height so the vertical layout cannot squeeze
                    // it below 32 units.
                    elHorParent.minHeight = 32;
                    horizontalEmpty.transform.SetParent(transform);

                    #region PLAY BUTTON
                    // Play button: Image draws the background, Button receives clicks, and a child
                    // Text carries the caption.
                    var resetGO = new GameObject("ClickButton");
                    var resetImg = resetGO.AddComponent<Image>();
                    var resetBtn = resetGO.AddComponent<Button>();
                    var resetLabelGo = new GameObject("LabelGO");
                    var resetLabel = resetLabelGo.AddComponent<Text>();
                    var resetRect = resetLabelGo.GetComponent<RectTransform>();
                    // Label area of 65 by 14; best fit below shrinks the text as needed, with 20
                    // as its largest size.
                    resetRect.sizeDelta = new Vector2(65, 14);
                    resetLabel.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
                    resetLabel.alignment = TextAnchor.MiddleCenter;
                    resetLabel.text = "Play";
                    resetLabel.color = Color.white;
                    resetLabel.resizeTextForBestFit = true;
                    resetLabel.resizeTextMaxSize = 20;
                    resetLabelGo.transform.SetParent(resetGO.transform);
                    //set the sprite
                    resetImg.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
                    // Sliced mode keeps the sprite's borders unstretched when the button is
                    // resized.
                    resetImg.type = Image.Type.Sliced;
                    // Alpha 40/255, about 0.16, leaves the background mostly transparent.
                    resetImg.color = new Color(255, 255, 255, 40/255f);
                    // Parented in creation order, so the row reads Play, Pause, Stop from left to
                    // right.
                    resetGO.transform.SetParent(horizontalEmpty.transform);
                    //add the logic after adding it to the placeholder
                    resetBtn.onClick.AddListener(PlayVideo);
                    #endregion

                    #region PAUSE BUTTON
                    // Pause button, built the same way as Play.
                    var resetGO2 = new GameObject("ClickButton");
                    var resetImg2 = resetGO2.AddComponent<Image>();
                    var resetBtn2 = resetGO2.AddComponent<Button>();
                    var resetLabelGo2 = new GameObject("LabelGO");
                    var resetLabel2 = resetLabelGo2.AddComponent<Text>();
                    var resetRect2 = resetLabelGo2.GetComponent<RectTransform>();
                    resetRect2.sizeDelta = new Vector2(65, 14);
                    resetLabel2.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
                    resetLabel2.alignment = TextAnchor.MiddleCenter;
                    resetLabel2.text = "Pause";
                    resetLabel2.color = Color.white;
                    resetLabel2.resizeTextForBestFit = true;
                    resetLabel2.resizeTextMaxSize = 20;
                    resetLabelGo2.transform.SetParent(resetGO2.transform);
                    //set the sprite
                    resetImg2.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
                    resetImg2.type = Image.Type.Sliced;
                    resetImg2.color = new Color(255, 255, 255, 40/255f);
                    resetGO2.transform.SetParent(horizontalEmpty.transform);
                    //add the logic after adding it to the placeholder
                    resetBtn2.onClick.AddListener(PauseVideo);
                    #endregion

                    #region STOP BUTTON
                    // Stop button, built the same way as Play.
                    var resetGO3 = new GameObject("ClickButton");
                    var resetImg3 = resetGO3.AddComponent<Image>();
                    var resetBtn3 = resetGO3.AddComponent<Button>();
                    var resetLabelGo3 = new GameObject("LabelGO");
                    var resetLabel3 = resetLabelGo3.AddComponent<Text>();
                    var resetRect3 = resetLabelGo3.GetComponent<RectTransform>();
                    resetRect3.sizeDelta = new Vector2(65, 14);
                    resetLabel3.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
                    resetLabel3.alignment = TextAnchor.MiddleCenter;
                    resetLabel3.text = "Stop";
                    resetLabel3.color = Color.white;
                    resetLabel3.resizeTextForBestFit = true;
                    resetLabel3.resizeTextMaxSize = 20;
                    resetLabelGo3.transform.SetParent(resetGO3.transform);
                    //set the sprite
                    resetImg3.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
                    resetImg3.type = Image.Type.Sliced;
                    resetImg3.color = new Color(255, 255, 255, 40/255f);
                    resetGO3.transform.SetParent(horizontalEmpty.transform);
                    //add the logic after adding it to the placeholder
                    resetBtn3.onClick.AddListener(StopVideo);
                    #endregion

        // Getter ignores the index and reads _vp.enabled; setter casts value to bool, so a
        // non-bool value throws.
        _toggleInspector.Initialize("Enabled", index => _vp.enabled, (index, value) => _vp.enabled = (bool)value);
        // Becomes the last child, placing the toggle under the button row.
        _toggleInspector.transform.SetParent(transform);
        
}

/// <summary>
/// Each handler forwards straight to the VideoPlayer held in _vp.
/// </summary>
void PlayVideo(){_vp.Play();}
void PauseVideo(){_vp.Pause();}
void StopVideo(){_vp.Stop();}
      
    }
    }
