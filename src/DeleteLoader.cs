/*
 * On Start, destroys the scene object named "loader" if one exists.
 */
using UnityEngine;

public class DeleteLoader : MonoBehaviour
{
    void Start()
    {
        GameObject obj = GameObject.Find("loader");
        if (obj)
        {
            Destroy(obj);
        }
    }
}
