using UnityEngine;

namespace GILES
{
    /// <summary>
    /// The name the trainer gave the object; the hierarchy shows it instead of the object's own.
    /// </summary>
    public class RenameObject : MonoBehaviour
    {
        public string NewName;
    }
}
