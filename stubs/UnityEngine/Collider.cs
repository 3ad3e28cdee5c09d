// Stand-in for the Unity engine: colliders. Their shape is kept; physics works on their world bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World axis-aligned box around the collider's shape.</summary>
        public Bounds bounds => World;
        internal virtual Bounds World => Renderer.WorldBounds(transform.localToWorldMatrix, LocalBounds);
        internal virtual Bounds LocalBounds => default;
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center, m_Size = Vector3.one;
        bool m_Fitted;

        /// <summary>As in the engine, a box added to an object with a mesh starts fitted to that mesh.</summary>
        void Fit()
        {
            if (m_Fitted) return;
            m_Fitted = true;
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh != null) { m_Center = mesh.bounds.center; m_Size = mesh.bounds.size; }
        }
        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>The sphere grows with the largest axis of the object's scale.</summary>
        internal override Bounds World
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the capsule: 0 = x, 1 = y, 2 = z.</summary>
        public int direction { get; set; } = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                Vector3 size = Vector3.one * (radius * 2f);
                size[direction] = Math.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        /// <summary>As in the engine, a mesh collider added to an object with a mesh takes that mesh.</summary>
        public Mesh sharedMesh
        {
            get { if (!m_MeshSet) { m_MeshSet = true; m_Mesh = GetComponent<MeshFilter>()?.sharedMesh; } return m_Mesh; }
            set { m_MeshSet = true; m_Mesh = value; }
        }
        public bool convex { get; set; }
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;
    }
}
