// Stand-in for TextMeshPro (outside package): world-space text drawn through a mesh renderer.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public bool autoSizeTextContainer;

        public bool extraPadding;
    }
}
