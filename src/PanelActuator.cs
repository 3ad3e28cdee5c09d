using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the asset panel's layout in step with its contents after they are rebuilt.
/// </summary>
public class PanelActuator : MonoBehaviour
{
    public static PanelActuator instance;

    [SerializeField]
    RectTransform panel;

    void Awake()
    {
        instance = this;
    }

    public void RefreshPanel()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(panel);
    }
}
