/*
 * Hides its own object at start when the saved course type is Quality.
 */
using GILES;
using UnityEngine;

public class WebGLTable : MonoBehaviour
{
   void Start()
    {
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.courseType == SavedUser.CourseType.Quality)
        {
            this.gameObject.SetActive(false);
        }
    }

}
