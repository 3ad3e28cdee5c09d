using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Keeps the player window from being resized below a minimum, by hooking its window procedure
/// and answering WM_GETMINMAXINFO. Needs Windows (user32); elsewhere the calls do nothing.
/// </summary>
public static class MinimumWindowSize
{
    const int GWLP_WNDPROC = -4;
    const uint WM_GETMINMAXINFO = 0x0024;

    delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential)]
    struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    [DllImport("user32.dll")]
    static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
    static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    [DllImport("user32.dll")]
    static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    static IntPtr window;
    static IntPtr oldProc;
    // Kept in a field so the collector does not free it while Windows still calls it.
    static WndProc hook;
    static int minWidth;
    static int minHeight;

    public static void Set(int width, int height)
    {
        minWidth = width;
        minHeight = height;
        if (!OperatingSystem.IsWindows() || oldProc != IntPtr.Zero)
            return;
        window = FindWindow("UnityWndClass", Application.productName);
        hook = Hook;
        oldProc = SetWindowLongPtr(window, GWLP_WNDPROC, Marshal.GetFunctionPointerForDelegate(hook));
    }

    /// <summary>
    /// Gives the window its own procedure back.
    /// </summary>
    public static void Reset()
    {
        if (oldProc == IntPtr.Zero)
            return;
        SetWindowLongPtr(window, GWLP_WNDPROC, oldProc);
        oldProc = IntPtr.Zero;
        hook = null;
    }

    static IntPtr Hook(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        IntPtr result = CallWindowProc(oldProc, hWnd, msg, wParam, lParam);
        if (msg == WM_GETMINMAXINFO)
        {
            var info = Marshal.PtrToStructure<MINMAXINFO>(lParam);
            info.ptMinTrackSize.x = minWidth;
            info.ptMinTrackSize.y = minHeight;
            Marshal.StructureToPtr(info, lParam, false);
        }
        return result;
    }
}
