/*
 * Builds the takt time table for the current user's latest run of the current level.
 * ShowTaktTimeWindow takes the last training with the level's name. For each recorded action that
 * Blacklisted does not filter out and that does not feed a "Waiter" action, it clones the
 * TaktTimeHelper template into the template's parent. The clone shows the action's name, takt time
 * and spent time, in red when the spent time exceeds the takt time. Instance is assigned only in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GILES;
using static UserManager;

public class TaktTimeInitializer : MonoBehaviour
{
    public static TaktTimeInitializer Instance { get; private set; }
    private void Start()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    public void ShowTaktTimeWindow()
    {
        // The user is found by the saved user's name. A null trainings list is treated as empty.
        UserManager.User current = UserManager.instance.GetUserByName(SavedUser.instance.currentUser.Value.Username);
        string levelName = SavedUser.instance.levelName;
        List<UserManager.Training> unorderedtrainings = new List<Training>();
        foreach (var training in current.trainings ?? new List<Training>())
        {
            if (training.Name == levelName)
            {
                unorderedtrainings.Add(training);
            }
        }
        // The last matching entry is taken as the latest run; with no run of this level there is
        // no row to build.
        if (unorderedtrainings.Count == 0) return;
        UserManager.Training latest = unorderedtrainings[unorderedtrainings.Count - 1];
        // Passing true lets FindObjectOfType return an inactive object, so the template can stay
        // hidden and serve only as the source of clones.
        TaktTimeHelper template = FindObjectOfType<TaktTimeHelper>(true);
        foreach (var action in latest.Actions)
        {
            if (!Blacklisted(action.actionType))
            {
                ActionObject actionObject = Controller.Instance.GetActionById(action.actionName);

                // Only connections from the action's first output are checked. If any of them
                // reaches an action whose action string contains "Waiter", no row is built.
                Connection[] cons = Controller.Instance.GetConnectionsByEndPointId(actionObject.outPuts[0].name);
                bool leadsToWaiter = false;
                foreach (Connection item in cons)
                {
                    if (Controller.Instance.GetActionByInOut(item.toId).action.Contains("Waiter"))
                    {
                        leadsToWaiter = true;
                    }
                }

                // Tool and position actions add their object's name as a second line of the label,
                // after the action type and a newline.
                GameObject obj = null;
                switch (actionObject)
                {
                    case ToolAction ta:
                        obj = ta.GetToolObject();
                        break;
                    case PositionAction pa:
                        obj = pa.cachedGO;
                        break;
                    default:
                        break;
                }
                if (!leadsToWaiter)
                {
                    // The clone is activated because the template it copies is inactive.
                    TaktTimeHelper row = Instantiate(template, template.transform.parent);
                    row.actionObject = actionObject;
                    row.gameObject.SetActive(true);
                    if (obj)
                        row.actionName.text = action.actionType + "\n" + obj.name;
                    else
                        row.actionName.text = action.actionType;
                    row.GetComponentInChildren<ShowSelection>().actionName = action.actionName;
                    // The takt and spent texts are written once for each recorded action whose
                    // name matches this action's name. With no match they keep the template's
                    // text.
                    for (int i = 0; i < latest.Actions.Count; i++)
                    {
                        if (latest.Actions[i].actionName == actionObject.name)
                        {
                            row.takt.text = actionObject.taktTime.ToString();
                            row.spent.text = actionObject.spentTimeOnAction.ToString();
                        }
                    }
                    // With a takt time of 10 and a spent time of 12, the whole row turns red. With
                    // 10 and 10, it keeps its default colours.
                    if (actionObject.spentTimeOnAction > actionObject.taktTime)
                    {
                        row.takt.color = Color.red;
                        row.spent.color = Color.red;
                        row.actionName.color = Color.red;
                    }
                }
            }
        }
        // childCount includes the template itself. With fewer than 4 children, the text of every
        // OptimizationHelper under the parent, inactive ones included, turns red.
        if (template.transform.parent.childCount < 4)
        {
            foreach (var child in template.transform.parent.GetComponentsInChildren<OptimizationHelper>(true))
            {
                child.actionName.color = Color.red;
                child.time.color = Color.red;
            }
            return;
        }
        var sortedlist = template.transform.parent.GetComponentsInChildren<OptimizationHelper>(true);
    }
    /// <summary>
    /// Matching is by substring, so any action type containing one of these words, such as
    /// "StartAction" or "FinishAction", is left out of the table.
    /// </summary>
    bool Blacklisted(string action)
    {
        return action.Contains("Countdown") || action.Contains("GameObject") || action.Contains("Weld")
            || action.Contains("Led") || action.Contains("Start") || action.Contains("Sound") || action.Contains("Move") || action.Contains("Belt")
            || action.Contains("ShowHide") || action.Contains("Deactivate") || action.Contains("Script") || action.Contains("Voice") || action.Contains("Collector")
            || action.Contains("Finish");
    }
}
