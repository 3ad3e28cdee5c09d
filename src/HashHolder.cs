using UnityEngine;

/// <summary>
/// An object's saved id. The id is worked out by HashingManager the first time it is read, unless
/// one was set before.
/// </summary>
public class HashHolder : MonoBehaviour
{
    [SerializeField]
    private string hash = "";

    /// <summary>
    /// The id the object had in the file it was loaded from; HashingManager prefers it when matching.
    /// </summary>
    public string oldLoadedHash;

    public string Hash
    {
        get
        {
            if (string.IsNullOrEmpty(hash))
                hash = HashingManager.instance.GetHash4GameObject(gameObject);
            return hash;
        }
        set { hash = value; }
    }
}
