// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): geometry arrays kept, bounds and normals computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0], m_Uv3 = new Vector2[0], m_Uv4 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        internal object m_Owner;

        public Mesh() { }

        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            m.m_Owner = null;
            return m;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(m_Uv3); } set { m_Uv3 = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(m_Uv4); } set { m_Uv4 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 1 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }

        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { m_SubMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
        }

        public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }
        /// <summary>
        /// A submesh index past the end grows subMeshCount to fit, whereas Unity reports an
        /// out-of-range submesh index as an error.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); m_SubMeshes[submesh] = Copy(triangles); }

        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_Uv = m_Uv2 = m_Uv3 = m_Uv4 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    var f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// Does nothing here; in Unity it makes the mesh use buffers suited to frequent updates.
        /// </summary>
        public void MarkDynamic() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;
        public MeshFilter() { }

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
                else if (!m_Instanced || m_Mesh.m_Owner != this)
                {
                    var copy = Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy; m_Instanced = true;
                }
                m_Mesh.m_Owner = this;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = false; }
        }
    }
}
