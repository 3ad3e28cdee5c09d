/*
 * An inspector button that writes this object's main material texture to exportTo as a PNG;
 * EncodeToPNG needs that texture to be readable.
 */
using NaughtyAttributes;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
//https://gamedev.stackexchange.com/questions/173625/writing-text2d-texture-to-a-file-in-unity
public class TextureSteal : MonoBehaviour
{
    public string exportTo = @"D:\teszt.png";
    [Button]
    void Steal()
    {
        Material mt = GetComponent<MeshRenderer>().material;
        File.WriteAllBytes(exportTo, (mt.mainTexture as Texture2D).EncodeToPNG());
    }
}
