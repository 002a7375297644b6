// Stand-in for UnityEngine.UI's mesh effects (BaseMeshEffect, Shadow, Outline), VertexHelper and UIVertex (Unity UI): plain vertex lists; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only position and colour are kept; Unity's UIVertex also carries normal, tangent and texture
    /// coordinates.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount
        {
            get { return m_Verts.Count; }
        }

        public int currentIndexCount
        {
            get { return m_Indices.Count; }
        }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        // One vertex per triangle corner, in index order.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices)
            {
                stream.Add(m_Verts[i]);
            }
        }

        /// <summary>
        /// A null list throws here; Unity's version returns without changing anything.
        /// </summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts)
            {
                m_Indices.Add(m_Verts.Count);
                m_Verts.Add(v);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Stored as given; Unity clamps each axis to between -600 and 600 and marks the graphic
        /// for a mesh rebuild.
        /// </summary>
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            List<UIVertex> output = new List<UIVertex>();
            AddShadow(output, verts, effectDistance.x, effectDistance.y);
            output.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }

        // Adds a tinted, offset copy of the vertices; copies come first so they lie under the originals.
        protected void AddShadow(List<UIVertex> output, List<UIVertex> verts, float x, float y)
        {
            foreach (UIVertex v in verts)
            {
                UIVertex s = v;
                s.position.x += x;
                s.position.y += y;
                Color32 c = effectColor;
                if (useGraphicAlpha)
                {
                    c.a = (byte)(c.a * v.color.a / 255);
                }
                s.color = c;
                output.Add(s);
            }
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            List<UIVertex> output = new List<UIVertex>();
            Vector2 d = effectDistance;
            AddShadow(output, verts, d.x, d.y);
            AddShadow(output, verts, d.x, -d.y);
            AddShadow(output, verts, -d.x, d.y);
            AddShadow(output, verts, -d.x, -d.y);
            output.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }
}
