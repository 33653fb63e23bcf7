// Stand-in for Dynamic Water System (Ixda Ren): a water surface as a damped height field with splashes and ambient waves.
using System;
using UnityEngine;

namespace IxdaRen.DynamicWaterSystem
{
    public interface IDynamicWaterFieldState
    {
        float GetWaterLevel(Vector3 position);
        float GetWaterLevel(float x, float y, float z);
        float GetWaterLevel(float x, float z);
    }

    public interface IDynamicWaterFluidVolume : IDynamicWaterFieldState
    {
        Collider Collider { get; }
    }

    [RequireComponent(typeof(Collider))]
    public class DynamicWater : MonoBehaviour, IDynamicWaterFluidVolume
    {
        public Vector2 Size = new Vector2(10, 10);
        public int Quality = 64;
        public float Damping = 0.03f;
        public float Speed = 20f;

        float[,] height, velocity;
        DynamicWaterSolverAdvancedAmbient ambient;

        // Edge length of one grid cell: the longer side split into Quality cells.
        public float NodeSize { get { return Mathf.Max(Size.x, Size.y) / Mathf.Max(1, Quality); } }
        public Collider Collider { get { return GetComponent<Collider>(); } }
        int NodesX { get { return Mathf.Max(2, Mathf.RoundToInt(Size.x / NodeSize) + 1); } }
        int NodesZ { get { return Mathf.Max(2, Mathf.RoundToInt(Size.y / NodeSize) + 1); } }

        void EnsureField()
        {
            if (height != null && height.GetLength(0) == NodesX && height.GetLength(1) == NodesZ) return;
            height = new float[NodesX, NodesZ];
            velocity = new float[NodesX, NodesZ];
        }

        // Pushes the surface down around a point given in local space (x across Size.x, z across Size.y).
        public void CreateLocalSplash(Vector3 localPosition, float radius, float force)
        {
            EnsureField();
            float ns = NodeSize;
            for (int x = 0; x < NodesX; x++)
                for (int z = 0; z < NodesZ; z++)
                {
                    float d = new Vector2(x * ns - localPosition.x, z * ns - localPosition.z).magnitude;
                    if (d < radius) velocity[x, z] -= force * (1f - d / radius);
                }
        }

        public void CreateSplash(Vector3 worldPosition, float radius, float force) { CreateLocalSplash(transform.InverseTransformPoint(worldPosition), radius, force); }

        void FixedUpdate()
        {
            EnsureField();
            int nx = NodesX, nz = NodesZ;
            float dt = Time.fixedDeltaTime, k = Speed * Speed / (NodeSize * NodeSize);
            for (int x = 0; x < nx; x++)
                for (int z = 0; z < nz; z++)
                {
                    float sum = height[Math.Max(x - 1, 0), z] + height[Math.Min(x + 1, nx - 1), z] + height[x, Math.Max(z - 1, 0)] + height[x, Math.Min(z + 1, nz - 1)];
                    velocity[x, z] += (sum * 0.25f - height[x, z]) * Mathf.Min(k * dt, 1f / dt) * dt;
                    velocity[x, z] *= 1f - Mathf.Clamp01(Damping);
                }
            for (int x = 0; x < nx; x++)
                for (int z = 0; z < nz; z++) height[x, z] += velocity[x, z] * dt;
        }

        public float GetWaterLevel(Vector3 position) { return GetWaterLevel(position.x, position.z); }
        public float GetWaterLevel(float x, float y, float z) { return GetWaterLevel(x, z); }

        public float GetWaterLevel(float x, float z)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(x, transform.position.y, z));
            float h = 0;
            if (height != null)
            {
                float ns = NodeSize;
                int ix = Mathf.Clamp(Mathf.RoundToInt(local.x / ns), 0, height.GetLength(0) - 1);
                int iz = Mathf.Clamp(Mathf.RoundToInt(local.z / ns), 0, height.GetLength(1) - 1);
                h = height[ix, iz];
            }
            if (ambient == null) ambient = GetComponent<DynamicWaterSolverAdvancedAmbient>();
            if (ambient != null && ambient.enabled) h += ambient.SampleHeight(local.x, local.z, Time.time);
            return transform.TransformPoint(new Vector3(local.x, h, local.z)).y;
        }
    }

    // Ambient waves summed over the surface.
    public class DynamicWaterSolverAdvancedAmbient : MonoBehaviour
    {
        [Serializable]
        public class Wave
        {
            public float Amplitude = 0.1f;
            public float Angle;
            public float Frequency = 1f;
            public float Velocity = 1f;
            public float Steepness;
            public bool Circular;
            public Vector2 Position;
            public bool Excluded;
        }

        public Wave[] Waves = new Wave[0];
        public bool OnlyAmbient = true;

        public float SampleHeight(float x, float z, float time)
        {
            float h = 0;
            if (Waves == null) return 0;
            foreach (var w in Waves)
            {
                if (w == null || w.Excluded) continue;
                float d;
                if (w.Circular) d = new Vector2(x - w.Position.x, z - w.Position.y).magnitude;
                else
                {
                    float a = w.Angle * Mathf.Deg2Rad;
                    d = x * Mathf.Cos(a) + z * Mathf.Sin(a);
                }
                h += w.Amplitude * Mathf.Sin(w.Frequency * (d - w.Velocity * time));
            }
            return h;
        }
    }
}
