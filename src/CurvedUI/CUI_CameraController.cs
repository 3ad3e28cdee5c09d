/*
 * Exposes the most recently awakened controller through the static instance field and holds
 * serialized camera settings.
 */
using UnityEngine;

namespace CurvedUI
{ 
    public class CUI_CameraController : MonoBehaviour
    {
        public static CUI_CameraController instance;        

        [SerializeField]
        float rotationMargin = 25f;
        [SerializeField]
        Transform CameraObject;

        [SerializeField]
        bool runInEditorOnly = true;
              
        void Awake(){ instance = this; }
    }
}
