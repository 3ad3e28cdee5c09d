// Stand-in for CurvedUI (outside package): its small transform and vector helpers.
using UnityEngine;

namespace CurvedUI
{
    public static class CurvedUIExtensionMethods
    {
        /// <summary>
        /// Local position and rotation to zero, scale to one.
        /// </summary>
        public static void ResetTransform(this Transform trans)
        {
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        public static Vector3 ModifyX(this Vector3 v, float x)
        {
            return new Vector3(x, v.y, v.z);
        }

        public static Vector3 ModifyY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        public static Vector3 ModifyZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
