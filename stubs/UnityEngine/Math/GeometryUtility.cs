// Stand-in for UnityEngine.GeometryUtility (Unity engine): frustum planes from a matrix, plane/box test.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }

        /// <summary>
        /// Unity throws unless planes has exactly six entries; this stub does not check, so a
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            Vector4[] raw = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
            for (int i = 0; i < 6; i++)
            {
                Vector3 n = new Vector3(raw[i].x, raw[i].y, raw[i].z);
                float len = n.magnitude;
                planes[i] = len > 0f ? new Plane(n / len, raw[i].w / len) : new Plane(Vector3.up, 0f);
            }
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float r = e.x * System.Math.Abs(n.x) + e.y * System.Math.Abs(n.y) + e.z * System.Math.Abs(n.z);
                if (Vector3.Dot(n, c) + planes[i].distance + r < 0f) return false;
            }
            return true;
        }
    }
}
