// Stand-in for the Unity engine: Renderer and its kinds (state only; bounds from the mesh and the transform).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }

        /// <summary>As in the engine, the first read gives this renderer its own copies of its materials.</summary>
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_Instanced = false; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
        /// <summary>
        /// This setter ignores its value, so a renderer other than SkinnedMeshRenderer always takes
        /// its local bounds from its MeshFilter's mesh, or from a zero-size box at the origin if it
        /// has no mesh; in Unity, setting localBounds overrides them.
        /// </summary>
        public virtual Bounds localBounds { get { Mesh m = BoundsMesh; return m != null ? m.bounds : default; } set { } }

        /// <summary>World axis-aligned box of the local bounds.</summary>
        public Bounds bounds => WorldBounds(transform.localToWorldMatrix, localBounds);

        internal static Bounds WorldBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents, w = default;
            for (int i = 0; i < 3; i++)
                w[i] = Math.Abs(m[i, 0]) * e.x + Math.Abs(m[i, 1]) * e.y + Math.Abs(m[i, 2]) * e.z;
            return new Bounds(c, w * 2f);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Bounds m_LocalBounds;
        bool m_BoundsSet;
        float[] m_Weights = new float[0];

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        internal override Mesh BoundsMesh => sharedMesh;
        public override Bounds localBounds
        {
            get => m_BoundsSet ? m_LocalBounds : base.localBounds;
            set { m_LocalBounds = value; m_BoundsSet = true; }
        }
        public float GetBlendShapeWeight(int index) => index < m_Weights.Length ? m_Weights[index] : 0f;
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index >= m_Weights.Length) Array.Resize(ref m_Weights, index + 1);
            m_Weights[index] = value;
        }
    }

    public class SpriteRenderer : Renderer { }
}
