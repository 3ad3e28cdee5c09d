using System;
using GILES;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// How a step node picks its objects. A level object is picked as CheckAction does it: the node's
/// canvas gives way to the Canvas_selector, whose button hands over the object selected in the
/// scene. A tool is picked in the tool selector's window.
/// </summary>
public static class ObjectPicker
{
    static UnityAction<GameObject> toolPick;

    public static void TriggerSelection(ActionObject node, Action<GameObject> picked)
    {
        GameObject canvasSelector = GameObject.Find("Canvas_selector");
        Button button = canvasSelector.GetComponentInChildren<Button>();
        UnityAction setSelectedGO = null;
        setSelectedGO = () =>
        {
            if (pb_Selection.activeGameObject)
                picked(pb_Selection.activeGameObject);
            canvasSelector.GetComponent<Canvas>().enabled = false;
            node.GetComponentInParent<Canvas>().enabled = true;
            button.onClick.RemoveListener(setSelectedGO);
            pb_Selection.Clear();
        };
        node.GetComponentInParent<Canvas>().enabled = false;
        button.onClick.AddListener(setSelectedGO);
        canvasSelector.GetComponent<Canvas>().enabled = true;
        pb_SelectionHandle.instance.SetTool(Tool.None);
    }

    /// <summary>
    /// Opens the tool window; the next tool picked there goes to this node only (a window
    /// cancelled before leaves no listener behind).
    /// </summary>
    public static void SelectTool(Action<GameObject> picked)
    {
        pb_ToolSelectorButton.instance.OnSelected.RemoveListener(toolPick);
        toolPick = go =>
        {
            pb_ToolSelectorButton.instance.OnSelected.RemoveListener(toolPick);
            if (go)
                picked(go);
        };
        pb_ToolSelectorButton.instance.OnSelected.AddListener(toolPick);
        pb_ToolSelectorButton.instance.SelectToolWindow();
    }

    public static string Hash(GameObject go)
    {
        return go.GetComponent<HashHolder>().Hash;
    }
}
