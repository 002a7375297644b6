// Stand-in for UnityEngine's Plane and GeometryUtility (Unity engine): real maths on an orthographic view box.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        public Vector3 normal { get { return _normal; } set { _normal = value; } }
        public float distance { get { return _distance; } set { _distance = value; } }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance;
        }

        public bool GetSide(Vector3 point)
        {
            return GetDistanceToPoint(point) > 0f;
        }
    }

    public static class GeometryUtility
    {
        // The six inward planes (left, right, bottom, top, near, far) of the camera's orthographic view box.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            // Perspective cameras get the same box here, unlike Unity, which builds a perspective
            // frustum for them.
            Transform t = camera.transform;
            Vector3 p = t.position;
            Vector3 right = t.rotation * Vector3.right;
            Vector3 up = t.rotation * Vector3.up;
            Vector3 forward = t.rotation * Vector3.forward;
            float halfHeight = camera.orthographicSize;
            float halfWidth = camera.orthographicSize * camera.aspect;
            return new Plane[]
            {
                new Plane(right, p - right * halfWidth),
                new Plane(-right, p + right * halfWidth),
                new Plane(up, p - up * halfHeight),
                new Plane(-up, p + up * halfHeight),
                new Plane(forward, p + forward * camera.nearClipPlane),
                new Plane(-forward, p + forward * camera.farClipPlane)
            };
        }

        // True unless the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.size * 0.5f;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 farthest = new Vector3(
                    c.x + (n.x >= 0f ? e.x : -e.x),
                    c.y + (n.y >= 0f ? e.y : -e.y),
                    c.z + (n.z >= 0f ? e.z : -e.z));
                if (plane.GetDistanceToPoint(farthest) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
