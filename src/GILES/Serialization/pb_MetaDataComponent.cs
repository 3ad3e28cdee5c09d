using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// Carries a level object's metadata.
    /// </summary>
    public class pb_MetaDataComponent : MonoBehaviour
    {
        public pb_MetaData metadata = new pb_MetaData();
    }
}
