/*
 * A transform clipboard reached through the static instance set in Start. Copy remembers a
 * transform and its world pose. Paste uses the copied transform's current pose while it still
 * exists, skipping scale when Left Shift is held. If it has been destroyed, Paste uses the pose
 * saved at copy time.
 */
using UnityEngine;

public class TransformCopy : MonoBehaviour
{
    Transform copied;
    Vector3 savedPos;
    Vector3 savedRot;
    public static TransformCopy instance;
    void Start()
    {
        instance = this;
    }
    public void Copy(Transform value) { copied = value; savedPos = value.position;savedRot = value.eulerAngles;}
    /// <summary>
    /// Unity's bool conversion treats a destroyed Transform as null, so this branch covers both a
    /// destroyed copy and no copy at all.
    /// </summary>
    public void Paste(Transform pasteTo) { if(!copied)
        {
            pasteTo.position = savedPos;
            pasteTo.eulerAngles = savedRot;
        } 
        else
        {

            pasteTo.position = copied.position;pasteTo.rotation = copied.rotation; 
            if(!Input.GetKey(KeyCode.LeftShift))
            {
                pasteTo.localScale = copied.localScale;
            }
        }
    }
}
