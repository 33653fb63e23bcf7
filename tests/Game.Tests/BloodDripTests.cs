using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BloodDripTests : SceneTest
    {
        // A 10x10 blood-mapped quad (two triangles, lightmap UV over the whole map) turned by rot from a floor facing up.
        static BloodMapTexture Surface(string name, Quaternion rot, Vector3 at)
        {
            var go = new GameObject(name);
            go.transform.position = at;
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, -5) }.Select(v => Round(rot * v)).ToArray();
            mesh.uv2 = mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            var helper = go.AddComponent<BloodMapUVHelper>();
            helper.UVs = mesh.uv2; helper.Triangles = mesh.triangles;
            helper.NormalsPerTriangle = new[] { Round(rot * Vector3.up), Round(rot * Vector3.up) };
            helper.TriLinks = new[] { new TriLink(0), new TriLink(1) };
            var map = go.AddComponent<BloodMapTexture>();
            map.SetupOptimalShader(helper, renderer.sharedMaterial, false);
            return map;
        }

        static Vector3 Round(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); } // modelled flat

        static int BloodTexelsIn(BloodMapTexture map, Vector2 from, Vector2 to)
        {
            int n = 0;
            for (float v = from.y; v < to.y; v += 1f / map.Resolution)
                for (float u = from.x; u < to.x; u += 1f / map.Resolution)
                    if (map.GetPixel(new Vector2(u, v)) == BloodMapPixel.Blood) n++;
            return n;
        }

        // Blood splatted on a wall starts drips along the splat's middle row that run down the wall's blood map, a texel at
        // a time, below the splat; blood splatted on a ceiling hangs a drip emitter there whose drops fall and splat the floor,
        // however late in the level it was hung.
        [Fact]
        public void WallBloodRunsDownAndCeilingBloodDripsOntoTheFloor()
        {
            BloodSplats.Register();
            BloodDrips.Register();
            LevelBloodMapGenerator.Instance = null;
            var gen = new GameObject("Blood").AddComponent<LevelBloodMapGenerator>();
            FirstScene.Set(gen, "CeilingDripRateChance", 1f);
            var wall = Surface("Wall", Quaternion.Euler(-90, 0, 0), Vector3.zero); // faces -z, UV v runs up the wall
            var ceiling = Surface("Ceiling", Quaternion.Euler(180, 0, 0), new Vector3(20, 3, 0));
            var floor = Surface("Floor", Quaternion.identity, new Vector3(20, 0, 0));
            Engine.RunFrames(1);

            BloodMapUtil.PlaceStampAtRay(new Ray(new Vector3(2.5f, -2.5f, -3), Vector3.forward), BloodMapUtil.SplatSize._32);
            float texel = 1f / wall.Resolution;
            Vector2 below = new Vector2(0.75f - 16 * texel, 0.25f - 30 * texel), belowEnd = new Vector2(0.75f + 16 * texel, 0.25f - 18 * texel);
            Assert.Equal(BloodMapPixel.Blood, wall.GetPixel(new Vector2(0.75f, 0.25f)));
            Assert.Equal(0, BloodTexelsIn(wall, below, belowEnd));
            Engine.RunFrames(1260); // 21 s into the level
            Assert.True(BloodTexelsIn(wall, below, belowEnd) > 0);

            BloodMapUtil.PlaceStampAtRay(new Ray(new Vector3(22.5f, 0.5f, 0), Vector3.up), BloodMapUtil.SplatSize._32);
            var drip = Object.FindObjectOfType<CeilingDrip>();
            Assert.Equal(ceiling.transform, drip.transform.parent);
            Assert.Equal(0, BloodTexelsIn(floor, new Vector2(0.7f, 0.45f), new Vector2(0.8f, 0.55f)));
            Engine.RunFrames(720); // the drip lets a drop go every 1 / (radius 0.5 * 0.4) s; half of them splat
            Assert.True(BloodTexelsIn(floor, new Vector2(0.7f, 0.45f), new Vector2(0.8f, 0.55f)) > 0);
        }
    }
}
