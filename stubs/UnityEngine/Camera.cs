// Stand-in for UnityEngine's Camera (Unity engine): settings are kept; screen, viewport and world points convert with a plain orthographic projection; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // The camera tagged MainCamera, else the first camera in the scene.
        public static Camera main
        {
            get
            {
                // Unity returns null when no enabled camera is tagged MainCamera, but this stub
                // falls back to the first enabled camera instead.
                Camera[] cameras = FindObjectsOfType<Camera>();
                Camera first = null;
                foreach (Camera cam in cameras)
                {
                    if (!cam.enabled)
                    {
                        continue;
                    }
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                    if (first == null)
                    {
                        first = cam;
                    }
                }
                return first;
            }
        }

        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public int pixelWidth { get { return (int)(TargetWidth * rect.width); } }
        public int pixelHeight { get { return (int)(TargetHeight * rect.height); } }

        public float aspect
        {
            get
            {
                float h = TargetHeight * rect.height;
                return h > 0f ? TargetWidth * rect.width / h : 1f;
            }
        }

        // Draws nothing: the target texture is cleared to the background colour.
        public void Render()
        {
            if (targetTexture != null)
            {
                targetTexture.Fill(backgroundColor);
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // The projection here is always orthographic, even when orthographic is false, while
            // Unity would project a perspective camera through fieldOfView.
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = halfWidth != 0f ? local.x / (2f * halfWidth) + 0.5f : 0.5f;
            float y = halfHeight != 0f ? local.y / (2f * halfHeight) + 0.5f : 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = pixelWidth;
            float h = pixelHeight;
            float x = w > 0f ? (position.x - rect.x * TargetWidth) / w : 0.5f;
            float y = h > 0f ? (position.y - rect.y * TargetHeight) / h : 0.5f;
            return ViewportToWorldPoint(new Vector3(x, y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth + rect.x * TargetWidth, v.y * pixelHeight + rect.y * TargetHeight, v.z);
        }
    }
}
