using System.Collections.Generic;
using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// Saves whether the renderer is shown; its materials come with the object's asset.
    /// </summary>
    public class pb_MeshRenderer : pb_SerializableObject<MeshRenderer>
    {
        public pb_MeshRenderer(MeshRenderer renderer) : base(renderer) { }

        protected override IEnumerable<string> MemberNames()
        {
            return new[] { "enabled" };
        }
    }
}
