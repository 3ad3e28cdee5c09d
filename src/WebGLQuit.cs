/*
 * Clears the unsavedChanges cookie at page and root level when started, and closes the browser
 * window through an imported page function when Quit is called.
 */
using GILES;
using System.Runtime.InteropServices;
using UnityEngine;

public class WebGLQuit : MonoBehaviour
{
    [DllImport("__Internal", EntryPoint = "closeWindow")]
    private static extern void closeWindow();

    void Start()
    {
        HttpCookie.RemoveCookie("unsavedChanges");
        HttpCookie.RemoveRootCookie("unsavedChanges");
    }


    public void Quit()
    {
        closeWindow();
    }
}
