/*
 * Lists the camera members kept for a saved camera: enabled, field of view, clip planes, and
 * orthographic mode and size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GILES.Serialization
{
    public class pb_CameraComponent : pb_SerializableObject<Camera>
    {
        public pb_CameraComponent(Camera camera) : base(camera) { }

        protected override IEnumerable<string> MemberNames()
        {
            return new[] { "enabled", "fieldOfView", "nearClipPlane", "farClipPlane", "orthographic", "orthographicSize" };
        }
    }
}
