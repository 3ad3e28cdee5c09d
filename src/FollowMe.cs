using UnityEngine;

/// <summary>
/// A guide (such as the trainer's view) that moves towards the current step's target: it keeps
/// offset from the followed object, or from the target point when there is none, and looks at it.
/// </summary>
public class FollowMe : MonoBehaviour
{
    public static FollowMe Instance;

    public Vector3 offset = new Vector3(0, 0.5f, -1f);
    public float speed = 2f;

    Vector3 target;
    GameObject go;
    bool following;

    void Awake()
    {
        Instance = this;
    }

    public void StartFollowing(Vector3 target, GameObject go)
    {
        this.target = target;
        this.go = go;
        following = true;
    }

    public void StopFollowing()
    {
        following = false;
        go = null;
    }

    void Update()
    {
        if (!following)
        {
            return;
        }

        Vector3 point = go ? go.transform.position : target;
        transform.position = Vector3.Lerp(transform.position, point + offset, Mathf.Clamp01(speed * Time.deltaTime));
        transform.LookAt(point);
    }
}
