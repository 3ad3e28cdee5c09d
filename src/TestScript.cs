/*
 * A grab bag of inspector tools, each run from a NaughtyAttributes [Button] in the Unity
 * inspector. They save a texture as PNG after copying it through a temporary RenderTexture, copy
 * one transform's axes to another, log Path.GetExtension results, and swap the shader on child
 * renderers. Another starts a coroutine that slides an object between two anchors according to how
 * far a hand object is from the first anchor. A separate static pair copies a screen region or a
 * window into a System.Drawing Bitmap through Win32 GDI calls.
 */
using GLTFast.Schema;
using NAudio.Wave;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Unity.Profiling.LowLevel;
using UnityEngine;
using UnityEngine.Experimental.AI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using ViveHandTracking;
using static Macro;
using Graphics = UnityEngine.Graphics;
using Image = System.Drawing.Image;
using Texture2D = UnityEngine.Texture2D;

public class TestScript : MonoBehaviour
{
    [DllImport("user32.dll")]
    static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("gdi32.dll")]
    static extern bool BitBlt(IntPtr hdcDest, int nxDest, int nyDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

    [DllImport("gdi32.dll")]
    static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int nHeight);

    [DllImport("gdi32.dll")]
    static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    static extern IntPtr DeleteDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    static extern IntPtr DeleteObject(IntPtr hObject);

    [DllImport("user32.dll")]
    static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll")]
    static extern IntPtr GetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDc);

    [DllImport("gdi32.dll")]
    static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);


    /// <summary>
    /// Mirrors the Win32 RECT that GetWindowRect fills: four ints in left, top, right, bottom
    /// order, so the field order must stay as it is.
    /// </summary>
    public struct RECT
    {
        public int left;        // x position of upper-left corner
        public int top;         // y position of upper-left corner
        public int right;       // x position of lower-right corner
        public int bottom;      // y position of lower-right corner
    }

    /// <summary>
    /// SRCCOPY copies source pixels unchanged; CAPTUREBLT, OR-ed with it in CaptureRegion, also
    /// includes layered windows in the copy.
    /// </summary>
    const int SRCCOPY = 0x00CC0020;
    const int CAPTUREBLT = 0x40000000;
    [Button]
    void convertPic()
    {
        // EncodeToPNG needs a readable texture, so the source goes through DeCompress first; the
        // relative path puts export.png in the process working directory.
        File.WriteAllBytes("export.png", DeCompress(toPng).EncodeToPNG());
    }
    public Texture2D toPng;

    /// <summary>
    /// Returns a new readable copy of any texture, including a compressed or non-readable one, by
    /// drawing it on the GPU and reading the pixels back to the CPU.
    /// </summary>
    public Texture2D DeCompress(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.Default,
                    RenderTextureReadWrite.Linear);

        UnityEngine.Graphics.Blit(source, renderTex);
        // ReadPixels reads from whichever RenderTexture is active, so the temporary one is made
        // active here and the previous one is restored afterward.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new UnityEngine.Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableText.Apply();
        RenderTexture.active = previous;
        // Temporary render textures come from a shared pool and have to be handed back after every
        // call.
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }
    public Transform fromRot;
    public Transform toRot;
    [Button]
    void tesztRotate()
    {
        toRot.forward = fromRot.forward;
        toRot.right = fromRot.right;
        toRot.up = fromRot.up;
    }

    [Button]
    void extensions()
    {
        // Expected output: .fbx, then .FBX with its case kept, then empty because there is no dot,
        // then .gz because only the last dot counts, then .FBX (Clone) because everything after
        // the last dot is kept.
        Debug.Log(Path.GetExtension("asd.fbx"));
        Debug.Log(Path.GetExtension("asd.FBX"));
        Debug.Log(Path.GetExtension("asd"));
        Debug.Log(Path.GetExtension("asd.tar.gz"));
        Debug.Log(Path.GetExtension("asd.FBX (Clone)"));
    }

    [Button]
    void shaderChanger()
    {
        // GetComponentsInChildren includes this object's own MeshRenderer along with those of its
        // active children.
        ShaderChanger.Change(GetComponentsInChildren<MeshRenderer>(), "Ciconia Studio/Double Sided/Standard/Diffuse Bump");
    }
    public GameObject hand;
    public GameObject from;
    public GameObject to;
    public GameObject moveItem;
    [Button]
    void Teszt69()
    {
        StartCoroutine(FollowHand());
    }
    /// <summary>
    /// Each frame, the hand's distance from the from anchor is divided by the from-to distance, and
    /// that fraction drives both position and Euler angles. Example: anchors 1 m apart and the hand
    /// 0.25 m from the from anchor give 0.25, a quarter of the way. Vector3.Lerp clamps the
    /// fraction to 0..1.
    /// </summary>
    IEnumerator FollowHand()
    {
        // The target is captured once, so the loop keeps aiming at this position even if the to
        // anchor moves later.
        Vector3 targetWorldPos = to.transform.position;
        // if we have not arrived yet
        while (Mathf.Abs(Vector3.Distance(moveItem.transform.position, targetWorldPos)) > 0.02)
        {
            float currLenght = Vector3.Distance(hand.transform.position, from.transform.position);
            float fromToLenght = Vector3.Distance(from.transform.position, to.transform.position);
            float percentage = currLenght / fromToLenght;
            moveItem.transform.position = Vector3.Lerp(from.transform.position, to.transform.position, percentage);
            moveItem.transform.eulerAngles = Vector3.Lerp(ClampAngle(from.transform.eulerAngles), ClampAngle(to.transform.eulerAngles), percentage);
            yield return null;
        }
        // Passing true keeps the item's world pose when it is detached from its parent.
        moveItem.transform.SetParent(null, true);
    }
    IEnumerator FollowHandRot()
    {
        float target = Quaternion.Angle(Quaternion.Euler(from.transform.eulerAngles), Quaternion.Euler(to.transform.eulerAngles));
        float current = Quaternion.Angle(Quaternion.Euler(from.transform.eulerAngles), moveItem.transform.rotation);
        GameObject helper = new GameObject();
        helper.transform.position = moveItem.transform.position;
        helper.transform.rotation = moveItem.transform.rotation;
        while (Mathf.Abs(target - current) > 1f)
        {
            helper.transform.LookAt(hand.transform);
            current = Quaternion.Angle(Quaternion.Euler(from.transform.eulerAngles), helper.transform.rotation);
            float combine = current / target;

            moveItem.transform.localPosition = Vector3.Lerp(from.transform.position, to.transform.position, combine);
            moveItem.transform.localEulerAngles = Vector3.Lerp(ClampAngle(from.transform.eulerAngles), ClampAngle(to.transform.eulerAngles), combine);
            yield return null;
        }
    }
    IEnumerator worker(string url)
    {
        yield return new WaitForSeconds(5f);
        FileDragAndDrop.instance.paretnObject.transform.GetComponentInChildren<VideoPlayer>().url = url;
    }
    /// <summary>
    /// BitBlt copies the region from the desktop device context into a memory bitmap, and
    /// Image.FromHbitmap makes a managed copy of it. Because of that copy, the finally block can
    /// delete the GDI bitmap and both DCs whether or not BitBlt succeeded.
    /// </summary>
    public static Bitmap CaptureRegion(Rectangle region)
    {
        IntPtr desktopHwnd = GetDesktopWindow();
        IntPtr desktopDC = GetWindowDC(desktopHwnd);
        IntPtr memoryDC = CreateCompatibleDC(desktopDC);
        IntPtr bitmap = CreateCompatibleBitmap(desktopDC, region.Width, region.Height);
        // The bitmap must be selected into the memory DC for BitBlt to draw into it; the old
        // bitmap is kept so it can be selected back before the new one is deleted.
        IntPtr oldBitmap = SelectObject(memoryDC, bitmap);

        bool success = BitBlt(memoryDC, 0, 0, region.Width, region.Height, desktopDC, region.Left, region.Top, SRCCOPY | CAPTUREBLT);

        try
        {
            if (!success)
            {
                throw new Win32Exception();
            }

            return Image.FromHbitmap(bitmap);
        }
        finally
        {
            SelectObject(memoryDC, oldBitmap);
            DeleteObject(bitmap);
            DeleteDC(memoryDC);
            ReleaseDC(desktopHwnd, desktopDC);
        }
    }
    /// <summary>
    /// The region is read from the desktop, so any windows covering this one appear in the image.
    /// Example: a rectangle with left 100, top 50, right 900 and bottom 650 becomes an 800×600
    /// capture starting at (100, 50).
    /// </summary>
    public static Bitmap CaptureWindow(IntPtr hWnd)
    {
        RECT windowRect = new RECT();

        GetWindowRect(hWnd, out windowRect);

        return CaptureRegion(Rectangle.FromLTRB(windowRect.left, windowRect.top, windowRect.right, windowRect.bottom));
    }
}
