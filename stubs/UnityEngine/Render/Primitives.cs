// Stand-in for the rendering part of UnityEngine.GameObject.CreatePrimitive (Unity engine): a MeshFilter with a mesh of the primitive's extent and a MeshRenderer.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class RenderPrimitives
    {
        [ModuleInitializer]
        internal static void Init() { Engine.PrimitiveCreated += Add; }

        static void Add(GameObject go, PrimitiveType type)
        {
            Vector3 e;
            switch (type)
            {
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: e = new Vector3(0.5f, 1f, 0.5f); break;
                case PrimitiveType.Plane: e = new Vector3(5f, 0f, 5f); break;
                case PrimitiveType.Quad: e = new Vector3(0.5f, 0.5f, 0f); break;
                default: e = new Vector3(0.5f, 0.5f, 0.5f); break;
            }
            // Every primitive gets the same eight-corner box scaled to these extents, unlike
            // Unity, which builds a distinct mesh for each primitive's shape.
            var v = new Vector3[8];
            for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
            var mesh = new Mesh { name = type.ToString() };
            mesh.vertices = v;
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            mesh.RecalculateNormals();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
        }
    }
}
