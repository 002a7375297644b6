// Stand-in for UnityEngine's art assets (Sprite, Material, Mesh, Font) (Unity engine): blank placeholders that keep what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D _texture;

        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // A blank sprite: 100x100 pixels at 100 pixels per unit, pivot in the middle.
        public Sprite()
        {
            rect = new Rect(0f, 0f, 100f, 100f);
            pivot = new Vector2(50f, 50f);
            pixelsPerUnit = 100f;
        }

        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D((int)rect.width, (int)rect.height);
                }
                return _texture;
            }
        }

        public Rect textureRect { get { return rect; } }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            Sprite sprite = new Sprite();
            sprite._texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return sprite;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }

        public Material()
        {
            mainTextureScale = new Vector2(1f, 1f);
        }

        public Material(Material source) : this()
        {
            if (source != null)
            {
                name = source.name;
                mainTextureOffset = source.mainTextureOffset;
                mainTextureScale = source.mainTextureScale;
                foreach (KeyValuePair<string, float> pair in source._floats)
                {
                    _floats[pair.Key] = pair.Value;
                }
            }
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector3[] _normals = new Vector3[0];
        private Color[] _colors = new Color[0];
        private int[] _triangles = new int[0];

        public Bounds bounds { get; set; }


        public int vertexCount { get { return _vertices.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = value != null ? (Color[])value.Clone() : new Color[0]; }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                // Unity logs an error for an out-of-range index, but this stub throws an
                // ArgumentException instead.
                int[] t = value != null ? (int[])value.Clone() : new int[0];
                foreach (int index in t)
                {
                    if (index < 0 || index >= _vertices.Length)
                    {
                        throw new ArgumentException("Mesh.triangles: index " + index + " is out of bounds for " + _vertices.Length + " vertices");
                    }
                }
                _triangles = t;
            }
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _uv = new Vector2[0];
            _normals = new Vector3[0];
            _colors = new Color[0];
            _triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0];
            Vector3 max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i];
                int b = _triangles[i + 1];
                int c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] = n[a] + face;
                n[b] = n[b] + face;
                n[c] = n[c] + face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            _normals = n;
        }

        /// <summary>
        /// The body is empty, so vertex and triangle order never change, while Unity may reorder
        /// them for the GPU.
        /// </summary>
        public void Optimize()
        {
        }

        /// <summary>
        /// The body is empty; in Unity this only hints that the mesh will be updated often, so no
        /// mesh data differs here.
        /// </summary>
        public void MarkDynamic()
        {
        }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
