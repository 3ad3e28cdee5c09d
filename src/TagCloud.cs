using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An asset's search tags and the file it came from. Tags are read from "&lt;file&gt;.tag" (one
/// per line) or, for shared files, from GlobalTagManager.
/// </summary>
public class TagCloud : MonoBehaviour
{
    public string filePath;
    public List<string> tags = new List<string>();

    public void TryLoad()
    {
        string tagFile = filePath + ".tag";
        if (File.Exists(tagFile))
            tags = new List<string>(File.ReadAllText(tagFile).Replace("\r", "").Split('\n'));
        else
            tags = new List<string>(GlobalTagManager.instance.GetTags(Path.GetFileName(filePath)));
    }

    /// <summary>
    /// True when a tag contains the text, ignoring case.
    /// </summary>
    public bool SearchHelp(string text)
    {
        if (tags == null || string.IsNullOrEmpty(text))
            return false;
        text = text.ToLower();
        foreach (string tag in tags)
        {
            if (tag.Length > 0 && tag.ToLower().Contains(text))
                return true;
        }
        return false;
    }
}
