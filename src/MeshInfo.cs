using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Test of saving from the model view: writes the object's mesh vertices to a file in the
/// persistent data folder.
/// </summary>
public class MeshInfo : MonoBehaviour
{
    /// <summary>
    /// One line per vertex, "index;x;y;z;", into &lt;object name&gt;.mesh.
    /// </summary>
    public void TestSave()
    {
        Mesh mesh = GetComponentInChildren<MeshFilter>().mesh;
        StringBuilder sb = new StringBuilder();
        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
            sb.Append($"{i};{vertices[i].x:F4};{vertices[i].y:F4};{vertices[i].z:F4};\n");

        string path = Path.Combine(Application.persistentDataPath, name + ".mesh");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, sb.ToString());
        Debug.Log("Mesh saved: " + path);
    }
}
