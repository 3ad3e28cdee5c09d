/*
 * On start, finds the game window through Windows user32 calls and changes its title to the
 * product name followed by " - v" and the application version.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class VersionDisplay : MonoBehaviour
{
    [DllImport("user32.dll", SetLastError = true)]
    static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool SetWindowText(System.IntPtr hwnd, string lpString);

    private void Start()
    {
        SetWindowText(FindWindow("UnityWndClass", Application.productName),
            Application.productName + " - v" + Application.version);
    }
}
