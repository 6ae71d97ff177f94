// Stand-in of the Unity engine: sphere and box colliders on layers, and the queries the scripts
// make (OverlapSphere, OverlapBox, Raycast). Nothing moves bodies: there is no simulation.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        internal abstract Vector3 ClosestPoint(Vector3 point);
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 c = WorldCenter;
            Vector3 d = point - c;
            float r = WorldRadius;
            return d.magnitude <= r ? point : c + d.normalized * r;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius;
            float c = Vector3.Dot(oc, oc) - r * r;
            if (c <= 0f) return false;
            float b = Vector3.Dot(oc, direction);
            float disc = b * b - c;
            if (disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return distance >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal Vector3 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f, Math.Abs(size.z * s.z) / 2f);
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point) =>
            Physics.ClosestOnBox(point, WorldCenter, HalfExtents, transform.rotation);

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - WorldCenter);
            Vector3 d = inv * direction;
            Vector3 h = HalfExtents;
            if (Math.Abs(o.x) <= h.x && Math.Abs(o.y) <= h.y && Math.Abs(o.z) <= h.z) return false;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (Math.Abs(os[i]) > hs[i]) return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0f) return false;
            distance = near;
            return near >= 0f;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the hit point is filled in this stub. Unity's RaycastHit also reports the collider,
        /// distance and normal of the hit.
        /// </summary>
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Engine.FindAll<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if ((c.ClosestPoint(position) - position).magnitude <= radius) found.Add(c);
            return found.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                bool hit = c is BoxCollider box
                    ? BoxesOverlap(center, halfExtents, orientation, box.WorldCenter, box.HalfExtents, box.transform.rotation)
                    : (ClosestOnBox(((SphereCollider)c).WorldCenter, center, halfExtents, orientation) - ((SphereCollider)c).WorldCenter).magnitude <= ((SphereCollider)c).WorldRadius;
                if (hit) found.Add(c);
            }
            return found.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool any = false;
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Raycast(origin, dir, out float d) && d <= best)
                {
                    best = d;
                    any = true;
                    hitInfo = new RaycastHit { point = origin + dir * d };
                }
            }
            return any;
        }

        internal static Vector3 ClosestOnBox(Vector3 point, Vector3 center, Vector3 half, Quaternion rotation)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - center);
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return center + rotation * local;
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        static bool BoxesOverlap(Vector3 ca, Vector3 ha, Quaternion ra, Vector3 cb, Vector3 hb, Quaternion rb)
        {
            Vector3[] a = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward };
            Vector3[] b = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
            var axes = new List<Vector3>(a);
            axes.AddRange(b);
            foreach (Vector3 x in a)
                foreach (Vector3 y in b)
                {
                    Vector3 cross = Vector3.Cross(x, y);
                    if (cross.sqrMagnitude > 1e-8f) axes.Add(cross.normalized);
                }
            Vector3 d = cb - ca;
            foreach (Vector3 axis in axes)
            {
                float pa = Math.Abs(Vector3.Dot(a[0], axis)) * ha.x + Math.Abs(Vector3.Dot(a[1], axis)) * ha.y + Math.Abs(Vector3.Dot(a[2], axis)) * ha.z;
                float pb = Math.Abs(Vector3.Dot(b[0], axis)) * hb.x + Math.Abs(Vector3.Dot(b[1], axis)) * hb.y + Math.Abs(Vector3.Dot(b[2], axis)) * hb.z;
                if (Math.Abs(Vector3.Dot(d, axis)) > pa + pb) return false;
            }
            return true;
        }
    }
}
