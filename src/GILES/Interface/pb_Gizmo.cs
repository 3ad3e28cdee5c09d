using System;
using UnityEngine;

namespace GILES.Interface
{
    /// <summary>
    /// Base of the scene handles drawn for a component: the inspector tells the gizmos that can
    /// edit a component's type when it changed that component.
    /// </summary>
    public class pb_Gizmo : MonoBehaviour
    {
        public virtual bool CanEditType(Type type)
        {
            return false;
        }

        public virtual void OnComponentModified()
        {
        }
    }
}
