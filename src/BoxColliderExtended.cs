using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Wraps a BoxCollider that this component adds itself and reports the trigger entries into that
/// box together with the sender, while it is enabled.
/// </summary>
public class BoxColliderExtended : MonoBehaviour
{
    public UnityEvent<Collider, BoxColliderExtended> OnTriggered =
        new UnityEvent<Collider, BoxColliderExtended>();
    
    private BoxCollider coll;

    public bool isTrigger
    {
        get { return coll.isTrigger; }
        set
        {
            // Re-adds the collider if it was removed. The other accessors have no such guard.
            if (!coll) coll = gameObject.AddComponent<BoxCollider>();
            coll.isTrigger = value;
        }
    }

    public Vector3 center
    {
        get { return coll.center; }
        set { coll.center = value; }
    }

    public Vector3 size
    {
        get { return coll.size; }
        set { coll.size = value; }
    }


    private void OnDestroy()
    {
        // Removes the collider this component added, so it does not stay on the object.
        Destroy(coll);
    }

    private void Awake()
    {
        coll = gameObject.AddComponent<BoxCollider>();
    }

    private void OnTriggerEnter(Collider other) {
        // The engine sends every entry into any box of this object to every script on it,
        // disabled ones too.
        if (enabled && coll.bounds.Intersects(other.bounds))
            OnTriggered.Invoke(other, this );
    }

   
}
