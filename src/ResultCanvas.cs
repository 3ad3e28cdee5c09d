/*
 * Fills a results table for a finished training. ShowResultCanvas shows the canvas of the template
 * row, then walks the training's recorded actions from longest time spent to shortest. It clones
 * the template for each action that passes three filters: its type is not blacklisted, its action
 * has a positive takt time, and no connection from its first output leads into a Waiter action.
 * Each clone gets a name, takt, spent and useful times as mm:ss.ff, a low/high/OK label for tool
 * actions, and a pass or fail text and colour. Clones are kept in rowList so ClearRows can destroy
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using GILES.Interface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultCanvas : MonoBehaviour
{
    public GameObject newRow;

    /// <summary>
    /// Set in Start, so it stays null until this component's first frame.
    /// </summary>
    public static ResultCanvas Instance { get; private set; }

    /// <summary>
    /// Every row cloned by ShowResultCanvas. ClearRows destroys them but leaves the entries in the
    /// list.
    /// </summary>
    public List<ResultCanvasHelper> rowList = new List<ResultCanvasHelper>();

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowResultCanvas(UserManager.Training lastTraining)
    {

        // The template row is the first ResultCanvasHelper found, inactive ones included. Its
        // canvas is turned on before any rows are added.
        FindObjectOfType<ResultCanvasHelper>(true).canvas.SetActive(true);

        ResultCanvasHelper copy = FindObjectOfType<ResultCanvasHelper>(true);
        UserManager.User currentUser = UserManager.instance.GetUserByName(SavedUser.instance.currentUser.Value.Username);

        // Longest time spent first, so the rows appear in that order.
        foreach (UserManager.VRAction vRAction in lastTraining.Actions.OrderByDescending(x => x.timeSpent).ToList())
        {
            if (!Blacklisted(vRAction.actionType))
            {
                // The recorded name is used as the id to fetch the live action, whose takt, spent
                // and useful times are what the row shows.
                ActionObject actionObject = Controller.Instance.GetActionById(vRAction.actionName);
                HoldToolAction actionObjectHoldTool = null;
                RealToolAction actionObjectRealTool = null;

                if (actionObject is HoldToolAction) actionObjectHoldTool = (HoldToolAction)actionObject;
                if (actionObject is RealToolAction) actionObjectRealTool = (RealToolAction)actionObject;
                

                // Only the first output's connections are checked.
                Connection[] conns = Controller.Instance.GetConnectionsByEndPointId(actionObject.outPuts[0].name);

                bool waiter = false;

                foreach (Connection conn in conns)
                {
                    // Any connection that leads into an action whose name contains Waiter drops
                    // the whole row.
                    if (Controller.Instance.GetActionByInOut(conn.toId).action.Contains("Waiter"))
                        waiter = true;
                }

                // Actions with no positive takt time are left out.
                if (!waiter && actionObject.taktTime > 0)
                {
                    ResultCanvasHelper copyNew = Instantiate(copy, copy.transform.parent);

                    rowList.Add(copyNew);

                    // The template may be inactive, so each clone is activated explicitly.
                    copyNew.gameObject.SetActive(true);

                    // A comment, when set, is shown instead of the action name.
                    if (actionObject.comment != null)
                    {
                        copyNew.actionName.text = actionObject.comment;
                    } else
                    {
                        copyNew.actionName.text = actionObject.action;
                    }
                        

                    // The cells are filled once per recorded entry with this action's name.
                    // Duplicates rewrite the same values, and no match leaves the clone with the
                    // template's texts.
                    for (int i = 0; i < lastTraining.Actions.Count; i++)
                    {
                        if (lastTraining.Actions[i].actionName == actionObject.name)
                        {
                            // Takt 125.5 gives 02 and 05.50, shown as 02:05.50. The Replace keeps
                            // a dot where the culture's decimal separator is a comma.
                            copyNew.takt.text = Mathf.FloorToInt(actionObject.taktTime / 60).ToString("D2")
                                  + ":" + ((actionObject.taktTime % 60)).ToString("00.00").Replace(',', '.');
                            copyNew.timeSpent.text = Mathf.FloorToInt(actionObject.spentTimeOnAction / 60).ToString("D2")
                                      + ":" + ((actionObject.spentTimeOnAction % 60)).ToString("00.00").Replace(',', '.');
                            // A useful time of zero shows as a dash.
                            if (actionObject.timeInUse > 0)
                            {
                                copyNew.useful.text = Mathf.FloorToInt(actionObject.timeInUse / 60).ToString("D2")
                                    + ":" + ((actionObject.timeInUse % 60)).ToString("00.00").Replace(',', '.');
                            } else
                            {
                                copyNew.useful.text = "-";
                            }
                            // Low is tested before high, so a tool flagged both shows low. The
                            // Hungarian and English labels carry the same three states.
                            if (actionObjectHoldTool != null)
                            {
                                if (LanguageSelector.Instance.selectedLang == LanguageSelector.Language.Hungarian)
                                {
                                    if (actionObjectHoldTool.low)
                                    {
                                        copyNew.progress.text = "ALACSONY";
                                    } else if (actionObjectHoldTool.high)
                                    {
                                        copyNew.progress.text = "MAGAS";
                                    } else
                                    {
                                        copyNew.progress.text = "OK";
                                    }

                                } else if (actionObjectHoldTool.low)
                                {
                                    copyNew.progress.text = "LOW";
                                } else if (actionObjectHoldTool.high)
                                {
                                    copyNew.progress.text = "HIGH";
                                } else
                                {
                                    copyNew.progress.text = "OK";
                                }
                            }
                            // Same mapping for real tools. This block runs after the hold-tool
                            // one, so it sets the label last.
                            if (actionObjectRealTool != null)
                            {
                                if (LanguageSelector.Instance.selectedLang == LanguageSelector.Language.Hungarian)
                                {
                                    if (actionObjectRealTool.low)
                                    {
                                        copyNew.progress.text = "ALACSONY";
                                    }
                                    else if (actionObjectRealTool.high)
                                    {
                                        copyNew.progress.text = "MAGAS";
                                    }
                                    else
                                    {
                                        copyNew.progress.text = "OK";
                                    }

                                }
                                else if (actionObjectRealTool.low)
                                {
                                    copyNew.progress.text = "LOW";
                                }
                                else if (actionObjectRealTool.high)
                                {
                                    copyNew.progress.text = "HIGH";
                                }
                                else
                                {
                                    copyNew.progress.text = "OK";
                                }
                            }
                            // Actions that are neither tool kind get a dash.
                            if (actionObjectHoldTool == null && actionObjectRealTool == null)
                            {
                                copyNew.progress.text = "-";
                            }
                        }
                    }

                    // Fails when spent time exceeds takt or the tool has a penalty, so spent 60
                    // with takt 60 still passes. A null tool reference counts as no penalty.
                    if (actionObject.spentTimeOnAction > actionObject.taktTime || (actionObjectHoldTool && actionObjectHoldTool.isPenalty) || (actionObjectRealTool && actionObjectRealTool.isPenalty))
                    {
                        if (LanguageSelector.Instance.selectedLang == LanguageSelector.Language.Hungarian)
                        {
                            copyNew.succes.text = "SIKERTELEN";
                        } else
                        {
                            copyNew.succes.text = "FAILED";
                        }
                        // The row background colour is set on the clone's own Image.
                        copyNew.GetComponent<Image>().color = Color.red;
                    }
                    else
                    {
                        if (LanguageSelector.Instance.selectedLang == LanguageSelector.Language.Hungarian)
                        {
                            copyNew.succes.text = "SIKERES";
                        }
                        else
                        {
                            copyNew.succes.text = "SUCCES";
                        }
                        copyNew.GetComponent<Image>().color = Color.green;
                    }
                }
            }
            
        }
    }

    public void ClearRows()
    {
        foreach (ResultCanvasHelper row in rowList)
        {
            // Rows destroyed earlier test false here, so a second call skips them.
            if (row && row.gameObject)
            {
                Destroy(row.gameObject);
            }
        }
    }

    bool Blacklisted(string action)
    {
        // Matching is by case-sensitive substring, so types named LedBlink or MoveToPoint are
        // dropped along with Led and Move.
        return action.Contains("Countdown") ||
            action.Contains("GameObject") ||
            action.Contains("Weld") ||
            action.Contains("Led") ||
            action.Contains("Start") ||
            action.Contains("Sound") ||
            action.Contains("Move") ||
            action.Contains("Belt") ||
            action.Contains("ShowHide") ||
            action.Contains("Deactivate") ||
            action.Contains("Script") ||
            action.Contains("Voice") ||
            action.Contains("Collector") ||
            action.Contains("Finish") ||
            action.Contains("Trigger");
    }
}
