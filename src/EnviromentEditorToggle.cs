/*
 * Clears the current selection before toggling the scene's environment edit mode.
 */
using GILES;
using UnityEngine;
using UnityEngine.UI;

public class EnviromentEditorToggle : MonoBehaviour
{
    public void ToggleEdit()
    {
        pb_Selection.Clear();
        pb_Scene.instance.EditEnvironmentToggle();
    }
}
