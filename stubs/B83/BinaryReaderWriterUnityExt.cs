// Stand-in for B83's binary reader/writer helpers for engine types (outside package): writes a
// GameObject (name, active state, local transform, mesh and mesh renderer, optionally its
// children) to a binary stream and builds it again from one.
using System.IO;
using UnityEngine;

public static class BinaryReaderWriterUnityExt
{
    public static void WriteGameObject(BinaryWriter writer, GameObject go, bool recursive)
    {
        writer.Write(go.name);
        writer.Write(go.activeSelf);
        Transform t = go.transform;
        WriteVector3(writer, t.localPosition);
        Quaternion r = t.localRotation;
        writer.Write(r.x);
        writer.Write(r.y);
        writer.Write(r.z);
        writer.Write(r.w);
        WriteVector3(writer, t.localScale);

        MeshFilter filter = go.GetComponent<MeshFilter>();
        Mesh mesh = filter ? filter.sharedMesh : null;
        writer.Write(mesh != null);
        if (mesh != null)
        {
            writer.Write(mesh.name ?? "");
            Vector3[] vertices = mesh.vertices;
            writer.Write(vertices.Length);
            foreach (Vector3 v in vertices)
            {
                WriteVector3(writer, v);
            }
            int[] triangles = mesh.triangles;
            writer.Write(triangles.Length);
            foreach (int i in triangles)
            {
                writer.Write(i);
            }
        }
        writer.Write(go.GetComponent<MeshRenderer>() != null);

        writer.Write(recursive ? t.childCount : 0);
        if (recursive)
        {
            foreach (Transform child in t)
            {
                WriteGameObject(writer, child.gameObject, true);
            }
        }
    }

    /// <summary>
    /// The object is made under wrapper (or at the root) with the saved local transform.
    /// </summary>
    public static GameObject ReadGameObject(BinaryReader reader, Transform wrapper)
    {
        GameObject go = new GameObject(reader.ReadString());
        bool active = reader.ReadBoolean();
        Transform t = go.transform;
        t.SetParent(wrapper, false);
        t.localPosition = ReadVector3(reader);
        t.localRotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        t.localScale = ReadVector3(reader);

        if (reader.ReadBoolean())
        {
            Mesh mesh = new Mesh { name = reader.ReadString() };
            Vector3[] vertices = new Vector3[reader.ReadInt32()];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = ReadVector3(reader);
            }
            int[] triangles = new int[reader.ReadInt32()];
            for (int i = 0; i < triangles.Length; i++)
            {
                triangles[i] = reader.ReadInt32();
            }
            mesh.indexFormat = vertices.Length > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16;
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
        }
        if (reader.ReadBoolean())
        {
            go.AddComponent<MeshRenderer>();
        }

        int childCount = reader.ReadInt32();
        for (int i = 0; i < childCount; i++)
        {
            ReadGameObject(reader, t);
        }
        go.SetActive(active);
        return go;
    }

    private static void WriteVector3(BinaryWriter writer, Vector3 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(v.z);
    }

    private static Vector3 ReadVector3(BinaryReader reader)
    {
        return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }
}
