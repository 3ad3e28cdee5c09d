using UnityEngine;

/// <summary>
/// The engine's part: the calls a node prefab's title buttons and widgets hold from the inspector. The stand-in
/// UnityEvent keeps no such calls and Instantiate copies no listeners, so each copy of the prefab
/// adds its node type's calls again when it wakes.
/// </summary>
public class PrefabCalls : MonoBehaviour
{
    void Awake()
    {
        ActionObject node = GetComponent<ActionObject>();
        Scenes.TitleCalls(node);
        if (Scenes.WidgetCalls.TryGetValue(node.GetType(), out var calls))
            calls(node);
    }
}
