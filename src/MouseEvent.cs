using System;
using System.Runtime.InteropServices;

/// <summary>
/// Drives the operating system's mouse, so the VR pointer can use the mirrored desktop. Needs
/// Windows (user32); elsewhere the calls do nothing.
/// </summary>
public static class MouseEvent
{
    const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
    const uint MOUSEEVENTF_LEFTUP = 0x0004;
    const uint MOUSEEVENTF_WHEEL = 0x0800;

    [DllImport("user32.dll")]
    static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, UIntPtr dwExtraInfo);

    [DllImport("user32.dll")]
    static extern bool SetCursorPos(int x, int y);

    public static void MouseDown()
    {
        if (OperatingSystem.IsWindows())
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, UIntPtr.Zero);
    }

    public static void Mouseup()
    {
        if (OperatingSystem.IsWindows())
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, UIntPtr.Zero);
    }

    /// <summary>
    /// Turns the wheel by amount (120 is one notch).
    /// </summary>
    public static void Scroll(uint amount)
    {
        if (OperatingSystem.IsWindows())
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, amount, UIntPtr.Zero);
    }

    public static void MoveMouse(int x, int y)
    {
        if (OperatingSystem.IsWindows())
            SetCursorPos(x, y);
    }
}
