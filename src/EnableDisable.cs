/*
 * Sets or flips a target GameObject's active state; only ChangeState raises onChanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableDisable : MonoBehaviour
{
    public GameObject go;
    public UnityEvent onChanged;

    public void ChangeState(bool value)
    {
        go.SetActive(value);
        onChanged?.Invoke();
    }

    public void Toggle()
    {
        go.SetActive(!go.activeSelf);
    }
}
