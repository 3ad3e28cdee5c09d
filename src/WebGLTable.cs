using GILES;
using UnityEngine;

public class WebGLTable : MonoBehaviour
{
   void Start()
    {
        // Quality users do not see this table.
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.isQuality)
        {
            this.gameObject.SetActive(false);
        }
    }

}
