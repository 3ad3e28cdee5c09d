using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Where a hand holds the object: the right and the left hand's attach point, as a local
    /// position and local Euler angles.
    /// </summary>
    public class OffsetHolder : MonoBehaviour
    {
        public Vector3 Offset;
        public Vector3 Rotation;
        public Vector3 LeftOffset;
        public Vector3 LeftRotation;
    }
}
