// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer) (Unity engine): values kept, nothing drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        int m_InstancedFor; // instance id of the renderer whose copies the materials are
        MaterialPropertyBlock m_Block;

        public Renderer() { }

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Here visibility means only enabled and active in the hierarchy, unlike Unity, where
        /// isVisible is true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { var a = (Material[])m_Materials.Clone(); if (a.Length == 0) a = new Material[1]; a[0] = value; m_Materials = a; m_InstancedFor = 0; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_InstancedFor = 0; }
        }

        // As Unity: reading material(s) gives this renderer its own copies, made once.
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterial = value; m_InstancedFor = GetInstanceID(); }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_InstancedFor = GetInstanceID(); }
        }

        void Instance()
        {
            if (m_InstancedFor == GetInstanceID()) return;
            var a = new Material[Math.Max(1, m_Materials.Length)];
            for (int i = 0; i < a.Length; i++)
            {
                var src = i < m_Materials.Length ? m_Materials[i] : null;
                a[i] = src != null ? new Material(src) { name = src.name.EndsWith(" (Instance)") ? src.name : src.name + " (Instance)" }
                                   : new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
            }
            m_Materials = a;
            m_InstancedFor = GetInstanceID();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (m_Block != null) m_Block.CopyTo(dest); else dest.Clear(); }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_Block = null; return; }
            m_Block = new MaterialPropertyBlock(); properties.CopyTo(m_Block);
        }

        internal virtual Mesh BoundsMesh { get { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }

        public Bounds bounds
        {
            get
            {
                var mesh = BoundsMesh;
                if (mesh == null) return new Bounds(transform.position, transform.lossyScale);
                Bounds lb = mesh.bounds;
                Vector3 c = lb.center, e = lb.extents;
                var m = transform.localToWorldMatrix;
                Vector3 wc = m.MultiplyPoint3x4(c);
                Vector3 we = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(wc, we * 2f);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        internal override Mesh BoundsMesh { get { return sharedMesh; } }

        /// <summary>
        /// Copies the shared mesh as it stands, ignoring bones and rootBone, unlike Unity, which
        /// bakes the mesh in its current skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.subMeshCount = sharedMesh.subMeshCount;
            for (int i = 0; i < sharedMesh.subMeshCount; i++) mesh.SetTriangles(sharedMesh.GetTriangles(i), i);
        }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public sealed class SpriteRenderer : Renderer
    {
        Vector2 m_Size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size
        {
            get { return drawMode != SpriteDrawMode.Simple || sprite == null ? m_Size : new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit); }
            set { m_Size = value; }
        }
    }

    public enum LineAlignment { View, Local, TransformZ = 1 }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public LineAlignment alignment { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { var a = new Vector3[Math.Max(0, value)]; Array.Copy(m_Positions, a, Math.Min(a.Length, m_Positions.Length)); m_Positions = a; }
        }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) return;
            var a = (Vector3[])m_Positions.Clone(); a[index] = position; m_Positions = a;
        }
        public Vector3 GetPosition(int index) { return index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero; }
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }

        /// <summary>
        /// Only the positions become vertices, with no triangles, widths or colors, and
        /// useTransform is ignored, unlike Unity, which bakes the drawn line geometry.
        /// </summary>
        public void BakeMesh(Mesh mesh, bool useTransform = false)
        {
            mesh.Clear();
            mesh.vertices = (Vector3[])m_Positions.Clone();
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public bool autodestruct { get; set; }
        public float minVertexDistance { get; set; } = 0.1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        /// <summary>
        /// Empty because this stub records no trail points, whereas Unity's Clear removes all
        /// points of the trail.
        /// </summary>
        public void Clear() { }
    }
}
