using System.Collections.Generic;
using GILES;
using UnityEngine;

/// <summary>
/// Keeps the full-resolution picture of each loaded image asset, by asset name, for the panorama
/// and for textures put on objects.
/// </summary>
public class GlobalTextureHolder : pb_MonoBehaviourSingleton<GlobalTextureHolder>
{
    private readonly Dictionary<string, Texture> fullRes = new Dictionary<string, Texture>();

    public void SetFullRes(string assetName, Texture texture)
    {
        fullRes[assetName] = texture;
    }

    /// <summary>
    /// Null when no picture of that name was loaded.
    /// </summary>
    public Texture GetFullRes(string assetName)
    {
        Texture texture;
        return fullRes.TryGetValue(assetName, out texture) ? texture : null;
    }
}
