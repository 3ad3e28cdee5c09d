/*
 * Every frame, places this object at the left dual camera's world position, shifted by offset_x
 * and offset_y and by two units along world z.
 */
using UnityEngine;
using Vive.Plugin.SR;

public class VvieSR_GetCameraPose : MonoBehaviour
{
    private GameObject render_pose;
    public float offset_x = 0;
    public float offset_y = 0;
    private static Vector3 camera_pose;

    void Update()
    {
        camera_pose = ViveSR_DualCameraRig.Instance.DualCameraLeft.transform.position;
        transform.position = new Vector3(camera_pose.x + offset_x, camera_pose.y + offset_y, camera_pose.z + 2);
    }
}
