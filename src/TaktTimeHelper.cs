using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the takt-time window: the step it shows and its name, takt and spent time texts.
/// </summary>
public class TaktTimeHelper : MonoBehaviour
{
    public ActionObject actionObject;
    public Text actionName;
    public Text takt;
    public Text spent;
}
