// Stand-in for the Unity engine: Mesh (keeps its arrays, computes bounds; as in the engine, a 16-bit
// index mesh refuses more than 65535 vertices) and MeshFilter.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Rendering.IndexFormat indexFormat { get; set; }
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                if (indexFormat == Rendering.IndexFormat.UInt16 && value != null && value.Length > 65535)
                {
                    Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices.");
                    return;
                }
                m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone();
                RecalculateBounds();
            }
        }
        /// <summary>
        /// No index check here; the engine rejects triangles that point past the vertices.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])(value ?? new int[0]).Clone(); }
        /// <summary>
        /// Fixed 0; this stub keeps no blend shapes.
        /// </summary>
        public int blendShapeCount => 0;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// Empty: no normals are computed, unlike the engine.
        /// </summary>
        public void RecalculateNormals() { }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", indexFormat = indexFormat, m_Vertices = m_Vertices, m_Triangles = m_Triangles, m_Bounds = m_Bounds
        };
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        /// <summary>As in the engine, the first read gives this filter its own copy of a shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!m_Owned) m_Mesh = m_Mesh.Copy();
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
        bool m_Owned;
    }
}
