using GILES.Interface;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Records the picture put on an object's material in the editor, so the level keeps it:
/// pb_SceneNode saves it as JSON, and on a loaded object Start puts the picture back.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ChangedTextureHolder : MonoBehaviour
{
    /// <summary>Name of the picture in the asset browser.</summary>
    [JsonProperty]
    public string textureName;

    private void Start()
    {
        Apply();
    }

    /// <summary>
    /// Puts the named picture on every material of the object's renderers.
    /// </summary>
    public void Apply()
    {
        Texture texture = FindTexture(textureName);
        if (texture == null)
        {
            Debug.LogWarning("Texture '" + textureName + "' is not loaded.");
            return;
        }
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            foreach (Material material in renderer.materials)
            {
                material.mainTexture = texture;
            }
        }
    }

    /// <summary>
    /// The full-resolution picture if it is held, else the browser entry's image.
    /// </summary>
    public static Texture FindTexture(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        Texture texture = GlobalTextureHolder.instance.GetFullRes(name);
        if (texture) return texture;
        GameObject asset = pb_PrefabBrowser.instance.GetPrefabFromName(name);
        RawImage image = asset ? asset.GetComponentInChildren<RawImage>() : null;
        return image ? image.texture : null;
    }
}
