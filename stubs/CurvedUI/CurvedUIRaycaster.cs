// Stand-in for CurvedUI (outside package): the raycaster of a curved canvas. Nothing is drawn, so
// no graphic is ever under its pointer.
using System.Collections.Generic;
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUIRaycaster : MonoBehaviour
    {
        public List<GameObject> GetObjectsUnderPointer()
        {
            return new List<GameObject>();
        }
    }
}
