// Stand-in for the Unity engine: colliders as data (enabled, trigger flag, box, attached Rigidbody)
// and Physics.Raycast / RaycastAll as a real ray test against the world-space bounding boxes of the
// active, enabled colliders on the layers of the mask, nearest first. There is no rigid-body
// simulation; trigger and collision messages come from overlapping boxes (see Contacts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The Rigidbody on this GameObject or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Component body = t.gameObject.FindComponent(typeof(Rigidbody));
                    if (body != null) return (Rigidbody)body;
                    t = t.parentTransform;
                }
                return null;
            }
        }

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds
        {
            get { return WorldBox(LocalCenter, LocalSize); }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        /// <summary>The box around the eight corners, found from the world centre and the three
        /// world half axes (the transform is affine), so the parents are walked four times, not
        /// eight.</summary>
        private Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 half = size * 0.5f;
            Vector3 x = WorldVector(t, new Vector3(half.x, 0f, 0f));
            Vector3 y = WorldVector(t, new Vector3(0f, half.y, 0f));
            Vector3 z = WorldVector(t, new Vector3(0f, 0f, half.z));
            Vector3 extents = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return new Bounds(t.TransformPoint(center), extents * 2f);
        }

        /// <summary>A local vector in world space: scaled and turned by the transform and each
        /// parent, without their positions.</summary>
        private static Vector3 WorldVector(Transform t, Vector3 v)
        {
            for (; t != null; t = t.parentTransform)
            {
                v = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, v);
            }
            return v;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector3 LocalCenter { get { return m_Center; } }
        internal override Vector3 LocalSize { get { return m_Size; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, maxDistance, layerMask, LiveColliders());
        }

        /// <summary>The colliders a ray can hit now (on active objects, enabled) with their
        /// world boxes, so that many rays in one frame (one per camera) share one pass over the
        /// objects.</summary>
        internal static List<KeyValuePair<Collider, Bounds>> LiveColliders()
        {
            List<KeyValuePair<Collider, Bounds>> live = new List<KeyValuePair<Collider, Bounds>>();
            foreach (Collider collider in Engine.colliders)
            {
                if (collider.isDestroyed || !collider.enabled) continue;
                GameObject go = collider.gameObject;
                if (go.isDestroyed || !go.activeInHierarchy) continue;
                live.Add(new KeyValuePair<Collider, Bounds>(collider, collider.bounds));
            }
            return live;
        }

        internal static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, List<KeyValuePair<Collider, Bounds>> colliders)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            if (direction == Vector3.zero) return hits.ToArray();
            foreach (KeyValuePair<Collider, Bounds> live in colliders)
            {
                Collider collider = live.Key;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                float distance;
                Vector3 normal;
                if (IntersectBox(origin, direction, live.Value, out distance, out normal) && distance <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.m_Collider = collider;
                    hit.m_Distance = distance;
                    hit.m_Point = origin + direction * distance;
                    hit.m_Normal = normal;
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test. As in Unity, a box the ray starts inside of is not hit.
        private static bool IntersectBox(Vector3 origin, Vector3 direction, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 min = box.min;
            Vector3 max = box.max;
            double enter = double.NegativeInfinity;
            double exit = double.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                double o = origin[axis];
                double d = direction[axis];
                if (Math.Abs(d) < 1e-12)
                {
                    if (o < min[axis] || o > max[axis]) return false;
                    continue;
                }
                double t1 = (min[axis] - o) / d;
                double t2 = (max[axis] - o) / d;
                if (t1 > t2)
                {
                    double swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = axis;
                }
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            if (exit < 0 || enter < 0 || enterAxis < 0) return false;
            distance = (float)enter;
            Vector3 n = Vector3.zero;
            n[enterAxis] = direction[enterAxis] > 0 ? -1f : 1f;
            normal = n;
            return true;
        }
    }
}
