using GILES;
using UnityEngine;

/// <summary>
/// Holds the panorama picture around the scene and its asset name, and shows it on the panorama
/// renderer.
/// </summary>
public class PanoramaManager : pb_MonoBehaviourSingleton<PanoramaManager>
{
    /// <summary>The sphere the picture is shown on; none means the picture is only held.</summary>
    public Renderer panorama;
    public Texture texture;
    public string textureName = "";

    public void SetTexture(Texture texture)
    {
        this.texture = texture;
        if (panorama)
        {
            panorama.material.mainTexture = texture;
            panorama.enabled = texture != null;
        }
    }

    public void SetTextureName(string name)
    {
        textureName = name;
    }

    public void ClearImage()
    {
        SetTexture(null);
        textureName = "";
    }
}
