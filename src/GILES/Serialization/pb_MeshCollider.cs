/*
 * Lists the mesh collider members kept when saving: whether it is enabled, convex or a trigger.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GILES.Serialization
{
    public class pb_MeshCollider : pb_SerializableObject<MeshCollider>
    {
        public pb_MeshCollider(MeshCollider collider) : base(collider) { }

        protected override IEnumerable<string> MemberNames()
        {
            return new[] { "enabled", "convex", "isTrigger" };
        }
    }
}
