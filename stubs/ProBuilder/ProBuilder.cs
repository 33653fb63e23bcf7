// Stand-in for ProBuilder 2 (ProCore): pb_Object mesh data (vertices, faces, shared indices, colours), pb_Entity, the cube generator and array helpers.
using System.Collections.Generic;
using System.Linq;
using ProBuilder2.Common;
using UnityEngine;

/// <summary>
/// pb_Object keeps vertices, faces, shared indices and colours and writes them straight into the
/// MeshFilter's mesh on Refresh, with the faces grouped into submeshes by material. CubeGenerator
/// builds a six-quad cube through the same setters.
/// </summary>
public class pb_Object : MonoBehaviour
{
    [SerializeField] Vector3[] _vertices = new Vector3[0];
    [SerializeField] pb_Face[] _faces = new pb_Face[0];
    [SerializeField] pb_IntArray[] _sharedIndices = new pb_IntArray[0];
    [SerializeField] Color[] _colors;

    public Vector3[] vertices { get { return _vertices.ToArray(); } }
    public pb_Face[] faces { get { return _faces; } }
    public pb_IntArray[] sharedIndices { get { return _sharedIndices; } }
    public Color[] colors { get { return _colors != null ? _colors.ToArray() : Enumerable.Repeat(Color.white, _vertices.Length).ToArray(); } }
    public int vertexCount { get { return _vertices.Length; } }

    public void SetVertices(Vector3[] v) { _vertices = v.ToArray(); }
    public void SetFaces(pb_Face[] f) { _faces = f; }
    public void SetSharedIndices(pb_IntArray[] s) { _sharedIndices = s; }
    public void SetColors(Color[] c) { _colors = c.ToArray(); }

    public void SetFaceMaterial(pb_Face[] quad, Material mat)
    {
        foreach (var f in quad) f.material = mat;
    }

    // Pushes the data into the MeshFilter's mesh and the renderer's materials.
    public void Refresh()
    {
        // Only positions, colours, triangles and bounds are set, unlike ProBuilder's Refresh: no
        // UVs, normals or tangents are computed.
        var mf = GetComponent<MeshFilter>();
        if (mf == null) return;
        var mesh = mf.sharedMesh;
        if (mesh == null) { mesh = new Mesh(); mf.sharedMesh = mesh; }
        mesh.Clear();
        mesh.vertices = _vertices;
        if (_colors != null && _colors.Length == _vertices.Length) mesh.colors = _colors;
        var groups = _faces.GroupBy(f => f.material).ToList();
        mesh.subMeshCount = groups.Count;
        for (int i = 0; i < groups.Count; i++) mesh.SetTriangles(groups[i].SelectMany(f => f.indices).ToArray(), i);
        mesh.RecalculateBounds();
        var mr = GetComponent<MeshRenderer>();
        if (mr != null) mr.sharedMaterials = groups.Select(g => g.Key).ToArray();
    }
}

public class pb_Entity : MonoBehaviour
{
    [SerializeField] EntityType _entityType = EntityType.Detail;
    public EntityType entityType { get { return _entityType; } set { _entityType = value; } }
}

namespace ProBuilder2.Common
{
    public enum EntityType { Detail, Occluder, Trigger, Collider, Mover }

    [System.Serializable]
    public class pb_Face
    {
        public int[] indices;
        public Material material;
        public pb_Face(int[] indices, Material material = null) { this.indices = indices; this.material = material; }
        public int[] distinctIndices { get { return indices.Distinct().ToArray(); } }
    }

    [System.Serializable]
    public class pb_IntArray
    {
        public int[] array;
        public pb_IntArray(int[] array) { this.array = array; }
        public int Length { get { return array.Length; } }
        public int this[int i] { get { return array[i]; } set { array[i] = value; } }
    }

    public static class pbUtil
    {
        // A copy of the array without the first occurrence of val.
        public static T[] Remove<T>(this T[] arr, T val)
        {
            var list = new List<T>(arr);
            list.Remove(val);
            return list.ToArray();
        }
    }

    public static class pb_Object_Utility
    {
        // Moves the given vertices and every vertex sharing their position.
        public static void TranslateVertices(this pb_Object pb, int[] selectedTriangles, Vector3 offset)
        {
            var v = pb.vertices;
            var all = new HashSet<int>(selectedTriangles);
            foreach (var shared in pb.sharedIndices)
                if (shared.array.Any(all.Contains)) foreach (var i in shared.array) all.Add(i);
            foreach (var i in all) v[i] += offset;
            pb.SetVertices(v);
        }
    }

    public static class pb_ShapeGenerator
    {
        static readonly Vector3[] corners =
        {
            new Vector3(-.5f, -.5f, .5f), new Vector3(.5f, -.5f, .5f), new Vector3(.5f, -.5f, -.5f), new Vector3(-.5f, -.5f, -.5f),
            new Vector3(-.5f, .5f, .5f), new Vector3(.5f, .5f, .5f), new Vector3(.5f, .5f, -.5f), new Vector3(-.5f, .5f, -.5f)
        };
        static readonly int[][] quads =
        {
            new[] { 0, 1, 4, 5 }, new[] { 1, 2, 5, 6 }, new[] { 2, 3, 6, 7 }, new[] { 3, 0, 7, 4 }, new[] { 4, 5, 7, 6 }, new[] { 3, 2, 0, 1 }
        };

        // A new GameObject holding a cube of the given size: 6 quads, 24 vertices, 8 shared corners.
        public static pb_Object CubeGenerator(Vector3 size)
        {
            var verts = new List<Vector3>();
            var faces = new List<pb_Face>();
            var shared = new List<int>[8];
            for (int c = 0; c < 8; c++) shared[c] = new List<int>();
            foreach (var q in quads)
            {
                int b = verts.Count;
                foreach (var c in q) { shared[c].Add(verts.Count); verts.Add(Vector3.Scale(corners[c], size)); }
                faces.Add(new pb_Face(new[] { b, b + 1, b + 2, b + 1, b + 3, b + 2 }));
            }
            var go = new GameObject("Cube");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            var pb = go.AddComponent<pb_Object>();
            pb.SetVertices(verts.ToArray());
            pb.SetFaces(faces.ToArray());
            pb.SetSharedIndices(shared.Select(s => new pb_IntArray(s.ToArray())).ToArray());
            pb.Refresh();
            return pb;
        }
    }
}

namespace ProBuilder2.MeshOperations
{
    // The namespace holds ProBuilder's mesh editing operations; src only imports it.
    public static class pbMeshOps { }
}
