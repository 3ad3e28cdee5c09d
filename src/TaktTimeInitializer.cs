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

    /// <summary>
    /// Builds one row per timed action of the user's most recent run of the current level, marking
    /// rows red when spent time exceeds takt time.
    /// </summary>
    public void ShowTaktTimeWindow()
    {
        UserManager.User current = UserManager.instance.GetUserByName(SavedUser.instance.currentUser.Value.Username);
        string current1 = SavedUser.instance.levelName;
        List<UserManager.Training> unorderedtrainings = new List<Training>();
        foreach (var training in current.trainings ?? new List<Training>())
        {
            if (training.Name == current1)
            {
                unorderedtrainings.Add(training);
            }
        }
        // The last matching entry is taken as the latest run; with no run of this level there is
        // no row to build.
        if (unorderedtrainings.Count == 0) return;
        UserManager.Training lastest = unorderedtrainings[unorderedtrainings.Count - 1];
        // The helper is an inactive template; rows are clones placed under the same parent.
        TaktTimeHelper TTH = FindObjectOfType<TaktTimeHelper>(true);
        foreach (var action in lastest.Actions)
        {
            if (!Blacklisted(action.actionType))
            {
                ActionObject AO = Controller.Instance.GetActionById(action.actionName);

                Connection[] cons = Controller.Instance.GetConnectionsByEndPointId(AO.outPuts[0].name);
                bool include = false;
                foreach (Connection item in cons)
                {
                    // Actions whose first output leads to a Waiter are left out of the table.
                    if (Controller.Instance.GetActionByInOut(item.toId).action.Contains("Waiter"))
                    {
                        include = true;
                    }
                }

                GameObject obj = null;
                switch (AO)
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
                if (!include)
                {
                    // Cloning an inactive template keeps it inactive, so the clone is activated
                    // explicitly.
                    TaktTimeHelper temp = Instantiate(TTH, TTH.transform.parent);
                    temp.actionObject = AO;
                    temp.gameObject.SetActive(true);
                    if (obj)
                        temp.actionName.text = action.actionType + "\n" + obj.name;
                    else
                        temp.actionName.text = action.actionType;
                    temp.GetComponentInChildren<ShowSelection>().actionName = action.actionName;
                    for (int i = 0; i < lastest.Actions.Count; i++)
                    {
                        if (lastest.Actions[i].actionName == AO.name)
                        {
                            temp.takt.text = AO.taktTime.ToString();
                            temp.spent.text = AO.spentTimeOnAction.ToString();
                        }
                    }
                    if (AO.spentTimeOnAction > AO.taktTime)
                    {
                        temp.takt.color = Color.red;
                        temp.spent.color = Color.red;
                        temp.actionName.color = Color.red;
                    }
                }
            }
        }
        // Fewer than 4 children means the template plus at most two rows, so all optimization
        // entries are shown red.
        if (TTH.transform.parent.childCount < 4)
        {
            foreach (var child in TTH.transform.parent.GetComponentsInChildren<OptimizationHelper>(true))
            {
                child.actionName.color = Color.red;
                child.time.color = Color.red;
            }
            return;
        }
        var sortedlist = TTH.transform.parent.GetComponentsInChildren<OptimizationHelper>(true);
    }
    /// <summary>
    /// Substring match on the action type name; any type containing one of these words gets no row.
    /// </summary>
    bool Blacklisted(string action)
    {
        return action.Contains("Countdown") || action.Contains("GameObject") || action.Contains("Weld")
            || action.Contains("Led") || action.Contains("Start") || action.Contains("Sound") || action.Contains("Move") || action.Contains("Belt")
            || action.Contains("ShowHide") || action.Contains("Deactivate") || action.Contains("Script") || action.Contains("Voice") || action.Contains("Collector")
            || action.Contains("Finish");
    }
}
