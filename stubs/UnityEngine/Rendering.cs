// Stand-in for UnityEngine's renderers (Renderer, SpriteRenderer, MeshRenderer, MeshFilter, TextMesh, ParticleSystem) (Unity engine): state and bounds are kept, nothing is drawn.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        private bool _ownMaterial;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _material; }
            set
            {
                _material = value;
                _ownMaterial = false;
            }
        }

        // Reading gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    _material = _material != null ? new Material(_material) : new Material();
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = value != null;
            }
        }

        // World box: the local box moved to the transform's position and scaled by its lossy scale
        // (rotation is left out).
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                if (t == null)
                {
                    return local;
                }
                Vector3 scale = t.lossyScale;
                Vector3 c = local.center;
                Vector3 s = local.size;
                Vector3 center = t.position + new Vector3(c.x * scale.x, c.y * scale.y, c.z * scale.z);
                Vector3 size = new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), Math.Abs(s.z * scale.z));
                return new Bounds(center, size);
            }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public class SpriteRenderer : Renderer
    {
        // A blank sprite stands for the scene's art until the game sets one (or null).
        public Sprite sprite { get; set; } = new Sprite();
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : base.LocalBounds();
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return filter.sharedMesh.bounds;
            }
            return base.LocalBounds();
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        // No bones move here, so the current pose is the shared mesh itself.
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh != null)
            {
                mesh.vertices = sharedMesh.vertices;
                mesh.uv = sharedMesh.uv;
                mesh.normals = sharedMesh.normals;
                mesh.colors = sharedMesh.colors;
                mesh.triangles = sharedMesh.triangles;
                mesh.bounds = sharedMesh.bounds;
            }
        }

        internal override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Reading gives a blank mesh when there is none yet.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
    }

    // Plays from Play until Stop; no particles are made.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.isPlaying = true;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.isPlaying = false;
            }
        }

        // No particles are made, so there are none to clear.
        public void Clear()
        {
        }

        private ParticleSystem[] Targets(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                return new ParticleSystem[] { this };
            }
            ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>();
            return Array.IndexOf(all, this) >= 0 ? all : new ParticleSystem[] { this };
        }
    }
}
