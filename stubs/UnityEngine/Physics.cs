// Stand-in for the Unity engine: Physics queries against collider bounds, and the contact step that the
// stand-in's frame loop (the host's part) runs after FixedUpdate to raise the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    /// <summary>What one side of a contact is told about the other.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0 && (triggers || !c.isTrigger));
        }

        /// <summary>Ray against the collider's box; a ray that starts inside it does not hit it, as in the engine.</summary>
        static bool Hit(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            // Every collider is tested as its axis-aligned bounds box. Unity tests the collider's
            // real shape, so a ray can hit the empty corner of a sphere or capsule box here and
            // miss in Unity.
            Bounds b = c.bounds;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) tmin = t1;
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            hit = new RaycastHit { m_Collider = c, point = ray.GetPoint(tmin), distance = tmin };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, queryTriggerInteraction))
                if (Hit(c, ray, maxDistance, out RaycastHit h)) hits.Add(h);
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// The sphere is tested against each collider's bounds box, not its shape as in Unity, so
        /// colliders whose box corners reach the sphere are reported too.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, queryTriggerInteraction).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results);
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        static int Fill(Collider[] found, Collider[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        // Contacts of the last step: (a, b, isTrigger), a having the lower instance id.
        static HashSet<(Collider, Collider, bool)> contacts = new HashSet<(Collider, Collider, bool)>();

        static Physics() => EngineLoop.OnReset += () => contacts.Clear();

        /// <summary>One contact step (host's part): finds overlapping collider boxes and raises
        /// OnTrigger/OnCollision Enter, Stay and Exit on both sides by the engine's rules.</summary>
        public static void Simulate(float step)
        {
            // The step argument is ignored and no rigidbody moves, unlike Unity's
            // Physics.Simulate, which advances the simulation by step. This only compares the
            // current bounds boxes and sends the contact messages.
            Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).OrderBy(c => c.GetInstanceID()).ToArray();
            var boxes = all.Select(c => c.bounds).ToArray();
            var bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider, bool)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra != null && ra == rb || !boxes[i].Intersects(boxes[j])) continue;
                    bool trigger = all[i].isTrigger || all[j].isTrigger;
                    bool contact = trigger ? ra != null || rb != null : ra != null && !ra.isKinematic || rb != null && !rb.isKinematic;
                    if (contact) now.Add((all[i], all[j], trigger));
                }
            foreach (var p in contacts)
                if (!now.Contains(p)) Raise(p, "Exit");
            foreach (var p in now)
                Raise(p, contacts.Contains(p) ? "Stay" : "Enter");
            contacts = now;
        }

        static void Raise((Collider a, Collider b, bool trigger) p, string phase)
        {
            if (p.trigger)
            {
                Send(p.a, "OnTrigger" + phase, p.b);
                Send(p.b, "OnTrigger" + phase, p.a);
            }
            else
            {
                Send(p.a, "OnCollision" + phase, new Collision { collider = p.b });
                Send(p.b, "OnCollision" + phase, new Collision { collider = p.a });
            }
        }

        /// <summary>The message goes to the scripts on the collider's object and on its rigidbody's object.</summary>
        static void Send(Collider target, string message, object arg)
        {
            if (!target) return;
            GameObject go = target.gameObject;
            Rigidbody body = target.attachedRigidbody;
            foreach (GameObject g in body != null && body.gameObject != go ? new[] { go, body.gameObject } : new[] { go })
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                        if (mb) mb.Message(message, arg);
        }
    }
}
