using UnityEngine;

/// <summary>
/// Swaps the shader of every material on the given renderers.
/// </summary>
public static class ShaderChanger
{
    public static void Change(MeshRenderer[] renderers, string shaderName)
    {
        Shader shader = Shader.Find(shaderName);
        foreach (MeshRenderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                material.shader = shader;
            }
        }
    }
}
