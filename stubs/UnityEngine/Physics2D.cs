// Stand-in for UnityEngine's Physics2D (Unity engine): overlap queries and trigger messages between colliders, in plain form.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static HashSet<ColliderPair> s_Touching = new HashSet<ColliderPair>();

        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            return OverlapCircle(point, radius, DefaultRaycastLayers);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && CircleTouches(point, radius, c))
                {
                    return c;
                }
            }
            return null;
        }

        // One physics step, run by the frame loop after FixedUpdate: bodies move, then trigger
        // messages go out for pairs that began or stopped touching. As in Unity, a pair needs a
        // Rigidbody2D on at least one side and a trigger on at least one side.
        public static bool Simulate(float step)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.simulated && body.bodyType != RigidbodyType2D.Static)
                {
                    body.Step(step);
                }
            }

            List<Collider2D> colliders = ActiveColliders();
            HashSet<ColliderPair> touching = new HashSet<ColliderPair>();
            foreach (Collider2D a in colliders)
            {
                Rigidbody2D bodyA = a.attachedRigidbody;
                if (bodyA == null || !bodyA.simulated)
                {
                    continue;
                }
                foreach (Collider2D b in colliders)
                {
                    // Pairs where neither side is a trigger are skipped, so this stub never pushes
                    // solid bodies apart or sends OnCollisionEnter2D, OnCollisionStay2D or
                    // OnCollisionExit2D, which Unity does for such contacts.
                    if (ReferenceEquals(a, b) || !(a.isTrigger || b.isTrigger))
                    {
                        continue;
                    }
                    Rigidbody2D bodyB = b.attachedRigidbody;
                    if (ReferenceEquals(bodyA, bodyB) || (bodyB != null && !bodyB.simulated))
                    {
                        continue;
                    }
                    ColliderPair pair = new ColliderPair(a, b);
                    if (!touching.Contains(pair) && Touch(a, b))
                    {
                        touching.Add(pair);
                    }
                }
            }

            HashSet<ColliderPair> before = s_Touching;
            s_Touching = touching;
            // Only enter and exit messages go out here, while Unity also sends OnTriggerStay2D for
            // every pair that is still touching.
            foreach (ColliderPair pair in touching)
            {
                if (!before.Contains(pair))
                {
                    Send(pair.A, "OnTriggerEnter2D", pair.B);
                    Send(pair.B, "OnTriggerEnter2D", pair.A);
                }
            }
            foreach (ColliderPair pair in before)
            {
                if (!touching.Contains(pair))
                {
                    Send(pair.A, "OnTriggerExit2D", pair.B);
                    Send(pair.B, "OnTriggerExit2D", pair.A);
                }
            }
            // Always returns true in this stub, while Unity's Simulate reports whether a step
            // actually ran.
            return true;
        }

        private static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to == null || other == null || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        private static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static bool Touch(Collider2D a, Collider2D b)
        {
            EdgeCollider2D edgeA = a as EdgeCollider2D;
            EdgeCollider2D edgeB = b as EdgeCollider2D;
            if (edgeA != null && edgeB != null)
            {
                return false;
            }
            if (edgeA != null || edgeB != null)
            {
                EdgeCollider2D edge = edgeA ?? edgeB;
                Collider2D other = edgeA != null ? b : a;
                Vector2[] points = edge.WorldPoints();
                CircleCollider2D circle = other as CircleCollider2D;
                for (int i = 0; i + 1 < points.Length; i++)
                {
                    bool hit = circle != null
                        ? SegmentCircle(points[i], points[i + 1], circle.WorldCenter(), circle.WorldRadius)
                        : SegmentBox(points[i], points[i + 1], other.bounds);
                    if (hit)
                    {
                        return true;
                    }
                }
                return false;
            }
            CircleCollider2D circleA = a as CircleCollider2D;
            if (circleA != null)
            {
                return CircleTouches(circleA.WorldCenter(), circleA.WorldRadius, b);
            }
            CircleCollider2D circleB = b as CircleCollider2D;
            if (circleB != null)
            {
                return CircleTouches(circleB.WorldCenter(), circleB.WorldRadius, a);
            }
            // Colliders that are neither circles nor edges are compared by their axis-aligned
            // bounds, so rotated boxes and polygons count as touching over a larger area than in
            // Unity, which tests the true shape.
            Bounds ba = a.bounds;
            Bounds bb = b.bounds;
            return ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y;
        }

        internal static bool CircleTouches(Vector2 center, float radius, Collider2D c)
        {
            CircleCollider2D circle = c as CircleCollider2D;
            if (circle != null)
            {
                float r = radius + circle.WorldRadius;
                return ((Vector2)circle.WorldCenter() - center).sqrMagnitude <= r * r;
            }
            EdgeCollider2D edge = c as EdgeCollider2D;
            if (edge != null)
            {
                Vector2[] points = edge.WorldPoints();
                for (int i = 0; i + 1 < points.Length; i++)
                {
                    if (SegmentCircle(points[i], points[i + 1], center, radius))
                    {
                        return true;
                    }
                }
                return false;
            }
            Bounds b = c.bounds;
            float cx = Math.Clamp(center.x, b.min.x, b.max.x);
            float cy = Math.Clamp(center.y, b.min.y, b.max.y);
            float dx = center.x - cx;
            float dy = center.y - cy;
            return dx * dx + dy * dy <= radius * radius;
        }

        private static bool SegmentCircle(Vector2 p, Vector2 q, Vector2 center, float radius)
        {
            Vector2 d = q - p;
            float len2 = d.sqrMagnitude;
            float t = len2 > 0f ? Math.Clamp(Vector2.Dot(center - p, d) / len2, 0f, 1f) : 0f;
            Vector2 closest = p + d * t;
            return (center - closest).sqrMagnitude <= radius * radius;
        }

        // Clips the segment against the box (Liang-Barsky).
        private static bool SegmentBox(Vector2 p, Vector2 q, Bounds box)
        {
            float t0 = 0f;
            float t1 = 1f;
            float dx = q.x - p.x;
            float dy = q.y - p.y;
            return Clip(-dx, p.x - box.min.x, ref t0, ref t1)
                && Clip(dx, box.max.x - p.x, ref t0, ref t1)
                && Clip(-dy, p.y - box.min.y, ref t0, ref t1)
                && Clip(dy, box.max.y - p.y, ref t0, ref t1);
        }

        private static bool Clip(float denom, float num, ref float t0, ref float t1)
        {
            if (denom == 0f)
            {
                return num >= 0f;
            }
            float t = num / denom;
            if (denom < 0f)
            {
                if (t > t1)
                {
                    return false;
                }
                if (t > t0)
                {
                    t0 = t;
                }
            }
            else
            {
                if (t < t0)
                {
                    return false;
                }
                if (t < t1)
                {
                    t1 = t;
                }
            }
            return true;
        }

        // An unordered pair of colliders, compared by reference.
        private struct ColliderPair : IEquatable<ColliderPair>
        {
            public readonly Collider2D A;
            public readonly Collider2D B;

            public ColliderPair(Collider2D a, Collider2D b)
            {
                A = a;
                B = b;
            }

            public bool Equals(ColliderPair other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B))
                    || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override bool Equals(object obj)
            {
                return obj is ColliderPair && Equals((ColliderPair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
            }
        }
    }
}
