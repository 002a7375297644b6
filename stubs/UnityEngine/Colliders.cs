// Stand-in for UnityEngine's 2D colliders and Rigidbody2D (Unity engine): shapes placed by the transform, bodies that keep their state and are moved by Physics2D.Simulate.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // The Rigidbody2D on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // World box from the transform's position and lossy scale (rotation is left out).
        public virtual Bounds bounds
        {
            get
            {
                return new Bounds(WorldCenter(), Vector3.zero);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return Physics2D.CircleTouches(point, 0f, this);
        }

        internal Vector3 WorldCenter()
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            return t.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(WorldCenter(), new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float d = WorldRadius * 2f;
                return new Bounds(WorldCenter(), new Vector3(d, d, 0f));
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set
            {
                if (value == null || value.Length < 2)
                {
                    return;
                }
                _points = (Vector2[])value.Clone();
            }
        }

        public int pointCount { get { return _points.Length; } }

        // The points in world space, through the whole transform.
        internal Vector2[] WorldPoints()
        {
            Vector2[] world = new Vector2[_points.Length];
            for (int i = 0; i < _points.Length; i++)
            {
                world[i] = transform.TransformPoint(new Vector3(_points[i].x + offset.x, _points[i].y + offset.y, 0f));
            }
            return world;
        }

        public override Bounds bounds
        {
            get
            {
                Vector2[] world = WorldPoints();
                float minX = world[0].x, minY = world[0].y, maxX = world[0].x, maxY = world[0].y;
                foreach (Vector2 p in world)
                {
                    minX = Math.Min(minX, p.x);
                    minY = Math.Min(minY, p.y);
                    maxX = Math.Max(maxX, p.x);
                    maxY = Math.Max(maxY, p.y);
                }
                Vector3 center = new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, transform.position.z);
                return new Bounds(center, new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        internal bool m_HasMovePosition;
        internal Vector2 m_MovePosition;
        internal bool m_HasMoveRotation;
        internal float m_MoveRotation;

        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // Both moves take effect at the next physics step, as in Unity.
        public void MovePosition(Vector2 position)
        {
            m_HasMovePosition = true;
            m_MovePosition = position;
        }

        public void MoveRotation(float angle)
        {
            m_HasMoveRotation = true;
            m_MoveRotation = angle;
        }

        internal void Step(float step)
        {
            if (m_HasMovePosition)
            {
                position = m_MovePosition;
                m_HasMovePosition = false;
            }
            else if (bodyType == RigidbodyType2D.Dynamic)
            {
                // Only Dynamic bodies move by velocity here, with no gravity, drag or collision
                // response; in Unity, gravity also pulls Dynamic bodies and Kinematic bodies move
                // by their velocity too.
                Vector2 v = velocity;
                if (v.x != 0f || v.y != 0f)
                {
                    position = position + v * step;
                }
            }
            if (m_HasMoveRotation)
            {
                rotation = m_MoveRotation;
                m_HasMoveRotation = false;
            }
        }
    }
}
