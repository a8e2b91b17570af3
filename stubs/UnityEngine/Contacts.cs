// Stand-in for the Unity engine: the message side of the physics step. There is no rigid-body
// simulation; once per frame, right after FixedUpdate (skipped while Time.timeScale is 0), the
// world bounding boxes of the enabled colliders on active GameObjects are tested pairwise, and
// pairs that start, go on or stop overlapping (touching counts) get Unity's messages:
// - OnTriggerEnter/Stay/Exit(Collider other) when either collider is a trigger and at least one
//   of them has a Rigidbody (its own or a parent's, kinematic or not), as in Unity;
// - OnCollisionEnter/Stay/Exit(Collision other) when neither is a trigger and at least one has a
//   non-kinematic Rigidbody.
// Colliders of the same Rigidbody, and pairs without any Rigidbody, never report. Each message goes
// to every MonoBehaviour (enabled or not, as in Unity) on the collider's GameObject and, when the
// collider belongs to a Rigidbody on another GameObject, on that one too. As in Unity, a pair that
// ends because a collider was disabled, deactivated or destroyed gets no Exit.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Contacts
    {
        private enum Kind
        {
            None,
            Trigger,
            Collision
        }

        private sealed class Pair
        {
            public Collider a;
            public Collider b;
            public Kind kind;
            public Bounds boxA;
            public Bounds boxB;
        }

        // A pair of colliders, in either order, so a pair touching before is found at once.
        private struct PairKey : IEquatable<PairKey>
        {
            private readonly Collider a;
            private readonly Collider b;

            public PairKey(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(PairKey other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is PairKey && Equals((PairKey)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        private static List<Pair> touching = new List<Pair>();
        private static Dictionary<PairKey, Pair> touchingIndex = new Dictionary<PairKey, Pair>();

        internal static void Clear()
        {
            touching.Clear();
            touchingIndex.Clear();
        }

        internal static void Step()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Collider collider = c as Collider;
                    if (collider != null && !collider.isDestroyed && collider.enabled) colliders.Add(collider);
                }
            }
            if (colliders.Count < 2 && touching.Count == 0) return;

            int n = colliders.Count;
            Bounds[] boxes = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }

            List<Pair> now = new List<Pair>();
            Dictionary<PairKey, Pair> nowIndex = new Dictionary<PairKey, Pair>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Kind kind = KindOf(colliders[i], bodies[i], colliders[j], bodies[j]);
                    if (kind == Kind.None || !Overlap(boxes[i], boxes[j])) continue;
                    Pair p = new Pair();
                    p.a = colliders[i];
                    p.b = colliders[j];
                    p.kind = kind;
                    p.boxA = boxes[i];
                    p.boxB = boxes[j];
                    now.Add(p);
                    nowIndex[new PairKey(p.a, p.b)] = p;
                }
            }

            List<Pair> before = touching;
            Dictionary<PairKey, Pair> beforeIndex = touchingIndex;
            touching = now;
            touchingIndex = nowIndex;
            foreach (Pair p in now)
            {
                Pair old = Find(beforeIndex, p.a, p.b);
                bool stay = old != null && old.kind == p.kind;
                if (old != null && !stay) SendPair(old, false, true);
                SendPair(p, stay, false);
            }
            foreach (Pair old in before)
            {
                if (Find(nowIndex, old.a, old.b) != null) continue;
                if (!Usable(old.a) || !Usable(old.b)) continue;
                SendPair(old, false, true);
            }
        }

        private static Kind KindOf(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB)
        {
            if (bodyA == null && bodyB == null) return Kind.None;
            if (bodyA != null && ReferenceEquals(bodyA, bodyB)) return Kind.None;
            if (a.isTrigger || b.isTrigger) return Kind.Trigger;
            bool dynamicA = bodyA != null && !bodyA.isKinematic;
            bool dynamicB = bodyB != null && !bodyB.isKinematic;
            return dynamicA || dynamicB ? Kind.Collision : Kind.None;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x <= bMax.x && bMin.x <= aMax.x
                && aMin.y <= bMax.y && bMin.y <= aMax.y
                && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        private static Pair Find(Dictionary<PairKey, Pair> index, Collider a, Collider b)
        {
            Pair p;
            return index.TryGetValue(new PairKey(a, b), out p) ? p : null;
        }

        private static bool Usable(Collider c)
        {
            return !c.isDestroyed && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        // Tells both sides; stay: the pair was already touching; exit: it has stopped touching.
        // A side with no script that takes contact messages is skipped (no collision record made).
        private static void SendPair(Pair p, bool stay, bool exit)
        {
            bool toA = Listens(p.a), toB = Listens(p.b);
            if (!toA && !toB) return;
            Collision collisionA = null, collisionB = null;
            if (p.kind == Kind.Collision)
            {
                if (toA) collisionA = MakeCollision(p.a, p.boxA, p.b, p.boxB);
                if (toB) collisionB = MakeCollision(p.b, p.boxB, p.a, p.boxA);
            }
            if (toA) Deliver(p.a, p.b, p.kind, stay, exit, collisionA);
            if (toB) Deliver(p.b, p.a, p.kind, stay, exit, collisionB);
        }

        private static void Deliver(Collider self, Collider other, Kind kind, bool stay, bool exit, Collision collision)
        {
            if (self.isDestroyed || self.gameObject == null) return;
            foreach (GameObject go in Receivers(self))
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.isDestroyed || !go.activeInHierarchy) continue;
                    MessageTable table = mb.messages;
                    if (table == null || !table.HasContactMessages) continue;
                    if (kind == Kind.Trigger)
                    {
                        Engine.Send(mb, exit ? table.OnTriggerExit : stay ? table.OnTriggerStay : table.OnTriggerEnter, other);
                    }
                    else
                    {
                        Engine.Send(mb, exit ? table.OnCollisionExit : stay ? table.OnCollisionStay : table.OnCollisionEnter, collision);
                    }
                }
            }
        }

        // The collider's own object and, when its Rigidbody sits on another one, that one.
        private static GameObject[] Receivers(Collider self)
        {
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) return new[] { self.gameObject, body.gameObject };
            return new[] { self.gameObject };
        }

        private static bool Listens(Collider self)
        {
            if (self.isDestroyed || self.gameObject == null) return false;
            foreach (GameObject go in Receivers(self))
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.isDestroyed && mb.messages != null && mb.messages.HasContactMessages) return true;
                }
            }
            return false;
        }

        // The collision as seen from self: the other side, and one contact in the middle of the
        // overlap, its normal along the axis of least penetration pointing from other to self.
        private static Collision MakeCollision(Collider self, Bounds selfBox, Collider other, Bounds otherBox)
        {
            Collision collision = new Collision();
            collision.m_Collider = other;
            collision.m_Rigidbody = other.attachedRigidbody;

            Vector3 lo = Vector3.Max(selfBox.min, otherBox.min);
            Vector3 hi = Vector3.Min(selfBox.max, otherBox.max);
            int axis = 0;
            float least = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float depth = hi[i] - lo[i];
                if (depth < least)
                {
                    least = depth;
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = selfBox.center[axis] >= otherBox.center[axis] ? 1f : -1f;
            ContactPoint contact = new ContactPoint();
            contact.m_Point = (lo + hi) * 0.5f;
            contact.m_Normal = normal;
            collision.m_Contacts = new[] { contact };
            return collision;
        }
    }
}
