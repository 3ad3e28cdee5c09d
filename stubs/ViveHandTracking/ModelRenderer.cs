// Stand-in for Vive Hand Tracking (outside package): the renderer of a tracked hand model. Nothing
// is tracked or drawn; it keeps the values set on it and colours the hand mesh's material.
using UnityEngine;

namespace ViveHandTracking
{
    public class ModelRenderer : MonoBehaviour
    {
        public Transform tracker;
        public Vector3 offset;

        private Material alphaMaterial;
        private Material standardMaterial;
        private SkinnedMeshRenderer skinnedMeshRenderer;

        public void SetMaterials(Material alpha, Material standard)
        {
            alphaMaterial = alpha;
            standardMaterial = standard;
        }

        public void SetSMR(SkinnedMeshRenderer smr)
        {
            skinnedMeshRenderer = smr;
        }

        /// <summary>
        /// Puts the alpha or the standard material on the hand mesh and gives it the colour.
        /// </summary>
        public void ChangeColor(Color color, bool transparent)
        {
            if (!skinnedMeshRenderer)
            {
                return;
            }
            Material material = transparent ? alphaMaterial : standardMaterial;
            if (material)
            {
                skinnedMeshRenderer.material = material;
            }
            skinnedMeshRenderer.material.color = color;
        }

        public void GazeTargetUpdate(GameObject target)
        {
        }
    }
}
