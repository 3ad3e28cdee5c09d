using System;
using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// A saved object's pose (world position, local rotation and scale) and the project's flags
    /// and hand offsets kept with it.
    /// </summary>
    [Serializable]
    public class pb_Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 scale = Vector3.one;

        public bool isStatic;
        public bool isTool;
        public bool isRestArea;

        public Vector3 offset;
        public Vector3 rotoffset;
        public Vector3 leftoffset;
        public Vector3 leftrotoffset;

        public void SetTRS(Transform t)
        {
            position = t.position;
            rotation = t.localRotation;
            scale = t.localScale;
        }
    }
}
