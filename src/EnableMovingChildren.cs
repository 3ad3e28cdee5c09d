/*
 * Enables or disables the ThrowableCanDisable components on this object and its active children.
 */
using UnityEngine;

public class EnableMovingChildren : MonoBehaviour
{
    public void EnableChildren()
    {
        // Components under inactive objects are not found and keep their state.
        foreach (ThrowableCanDisable x in GetComponentsInChildren<ThrowableCanDisable>() ){
            x.enabled = true;
        }
    }
    
    public void DisableChildren()
    {
        foreach (ThrowableCanDisable x in GetComponentsInChildren<ThrowableCanDisable>() ){
            x.enabled = false;
        }
    }
}
