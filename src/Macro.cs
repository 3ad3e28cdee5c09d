using System.Collections.Generic;
using System.Globalization;
using GILES.Serialization;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: translation, numbers as text, angles, bounds, child
/// search, fading materials and file names.
/// </summary>
public static class Macro
{
    /// <summary>
    /// The grabbable items of the level, cached when the course starts.
    /// </summary>
    public static List<ThrowableCanDisable> allActiveTCD = new List<ThrowableCanDisable>();

    public static void cacheAllTCD()
    {
        allActiveTCD.AddRange(Object.FindObjectsOfType<ThrowableCanDisable>());
    }

    /// <summary>
    /// The key's text in the selected language, or the key itself when it has no translation.
    /// </summary>
    public static string T(this string key)
    {
        return Localization_SOURCE.Instance.Translate(key);
    }

    /// <summary>
    /// Reads a number written with '.' or ',' as decimal separator, e.g. "1,5" gives 1.5.
    /// </summary>
    public static float StoF(this string s)
    {
        return float.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);
    }

    public static string FtoS(float value, char decimalSeparator)
    {
        return value.ToString(CultureInfo.InvariantCulture).Replace('.', decimalSeparator);
    }

    /// <summary>
    /// Lerps each Euler angle the short way round, e.g. 350 to 10 passes through 0.
    /// </summary>
    public static Vector3 LerpAngle(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(Mathf.LerpAngle(from.x, to.x, t), Mathf.LerpAngle(from.y, to.y, t), Mathf.LerpAngle(from.z, to.z, t));
    }

    /// <summary>
    /// Brings an angle into -180..180, e.g. 350 becomes -10.
    /// </summary>
    public static float ClampAngle(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
            angle -= 360f;
        else if (angle < -180f)
            angle += 360f;
        return angle;
    }

    public static Vector3 ClampAngle(Vector3 euler)
    {
        return new Vector3(ClampAngle(euler.x), ClampAngle(euler.y), ClampAngle(euler.z));
    }

    public static float LargestAxis(Vector3 v)
    {
        return Mathf.Max(v.x, Mathf.Max(v.y, v.z));
    }

    public static float SmallestAxis(Vector3 v)
    {
        return Mathf.Min(v.x, Mathf.Min(v.y, v.z));
    }

    /// <summary>
    /// World bounds of all renderers of the object and its children; an empty box at its
    /// position when it has none.
    /// </summary>
    public static Bounds GetBounds(GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
            return new Bounds(go.transform.position, Vector3.zero);
        Bounds bounds = renderers[0].bounds;
        foreach (Renderer renderer in renderers)
            bounds.Encapsulate(renderer.bounds);
        return bounds;
    }

    /// <summary>
    /// The nearest descendant of that name, searched level by level; null when there is none.
    /// </summary>
    public static Transform FindDeepChild(Transform parent, string name)
    {
        var queue = new Queue<Transform>();
        foreach (Transform child in parent)
            queue.Enqueue(child);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            if (current.name == name)
                return current;
            foreach (Transform child in current)
                queue.Enqueue(child);
        }
        return null;
    }

    /// <summary>
    /// Sets the Standard shader's fade mode: alpha blending, no depth writes, transparent queue.
    /// </summary>
    public static void ChangeMaterialsModeToFadeMode(Material[] mats)
    {
        foreach (Material mat in mats)
        {
            mat.SetFloat("_Mode", 2);
            mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            mat.SetInt("_ZWrite", 0);
            mat.DisableKeyword("_ALPHATEST_ON");
            mat.EnableKeyword("_ALPHABLEND_ON");
            mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            mat.renderQueue = 3000;
        }
    }

    public static void SetMaterialAlpha(Material[] mats, float alpha)
    {
        foreach (Material mat in mats)
        {
            Color color = mat.color;
            color.a = alpha;
            mat.color = color;
        }
    }

    /// <summary>
    /// Index of the bracket that closes the first opening one, counting nested pairs; -1 when
    /// it is not closed.
    /// </summary>
    public static int FindClosingBracketIndex(string text, char open, char close)
    {
        int depth = 0;
        for (int i = text.IndexOf(open); i >= 0 && i < text.Length; i++)
        {
            if (text[i] == open)
                depth++;
            else if (text[i] == close && --depth == 0)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Adds the name of the node and of every node under it, each once: the loaded objects are
    /// named after their files.
    /// </summary>
    public static void GetAllPossibleFileName(pb_SceneNode node, ref List<string> names)
    {
        if (node == null)
            return;
        if (!string.IsNullOrEmpty(node.name) && !names.Contains(node.name))
            names.Add(node.name);
        if (node.children != null)
            foreach (pb_SceneNode child in node.children)
                GetAllPossibleFileName(child, ref names);
    }

    /// <summary>
    /// Keeps the text after the last '\' or '/', e.g. "dir\sub/file.hlp" gives "file.hlp".
    /// </summary>
    public static string StripPath(string path)
    {
        string name = path;
        if (name.IndexOf('\\') != -1)
            name = name.Remove(0, name.LastIndexOf('\\') + 1);
        if (name.IndexOf('/') != -1)
            name = name.Remove(0, name.LastIndexOf('/') + 1);
        return name;
    }
}
