using System.Collections.Generic;
using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// Saves only that the object has a mesh filter: the mesh comes with the object's asset.
    /// </summary>
    public class pb_MeshFilter : pb_SerializableObject<MeshFilter>
    {
        public pb_MeshFilter(MeshFilter filter) : base(filter) { }

        protected override IEnumerable<string> MemberNames()
        {
            return new string[0];
        }
    }
}
