using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ComplexMerchantAndBloodMapTests : SceneTest
    {
        // The complex generator builds on the base placement, then hangs the merchant's room off a free doorway of the
        // main-path room at MerchantIndex, sealing that doorway.
        [Fact]
        public void ComplexGeneratorHangsTheMerchantOffTheMainPath()
        {
            var manager = LevelHost.NewManager("1234", 1, geoType: typeof(LevelGeoGeneratorComplex));
            var merchant = LevelRooms.BuildRoom("Closet");
            merchant.transform.SetParent(LevelRooms.Prefab("[merchant holder]", _ => { }).transform.parent, false);
            var geo = (LevelGeoGeneratorComplex)manager.GeoGenerator[0];
            geo.spawnMerchant = true;
            geo.MerchantIndex = 2;
            geo.VendorNodes.Add(merchant.gameObject);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var path = geo.PlacedNodes[0];
            Assert.Equal("Start", path[0].name);
            Assert.Equal("End", path.Last().name);
            var host = path[2];
            var sealedDoor = host.readonlyDoors.Single(d => d.Locked && !d.gameObject.activeSelf);
            var placed = Object.FindObjectsOfType<LevelNode1>().Single(n => n.name == "Closet(Clone)");
            Assert.Equal(host.transform, placed.transform.parent.parent);
            var expected = sealedDoor.transform.position - sealedDoor.transform.forward * 35 - new Vector3(0, 20, 0);
            Assert.True(Vector3.Distance(expected, placed.transform.position) < 0.01f, placed.transform.position + " " + expected);
            Assert.False(host.GetComponent<BoxCollider>().bounds.Contains(placed.transform.position + Vector3.up * 20)); // outside the doorway
        }

        // A 10 by 10 floor with a blood map, as a room's prefab holds it (UV helper baked), and the level's blood map generator.
        internal static BloodMapTexture BloodFloor()
        {
            BloodSplats.Register();
            LevelBloodMapGenerator.Instance = null;
            new GameObject("Blood").AddComponent<LevelBloodMapGenerator>();
            var floor = new GameObject("Floor");
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, -5) };
            mesh.uv2 = mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            floor.AddComponent<MeshFilter>().sharedMesh = mesh;
            var renderer = floor.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            floor.AddComponent<MeshCollider>().sharedMesh = mesh;
            var helper = floor.AddComponent<BloodMapUVHelper>(); // baked in the room's prefab
            helper.UVs = mesh.uv2;
            helper.Triangles = mesh.triangles;
            helper.NormalsPerTriangle = new[] { Vector3.up, Vector3.up };
            helper.TriLinks = new[] { new TriLink(0), new TriLink(1) }; // the splat stays inside its triangle
            var map = floor.AddComponent<BloodMapTexture>();
            map.SetupOptimalShader(helper, renderer.sharedMaterial, false);
            Engine.RunFrames(1);
            return map;
        }

        // A blood splat stamped at a ray paints the blood map of the floor it hits, around the hit's lightmap UV.
        [Fact]
        public void SplatStampedAtARayPaintsTheHitFloorsBloodMap()
        {
            var map = BloodFloor();

            BloodMapUtil.PlaceStampAtRay(new Ray(new Vector3(2.5f, 3, -2.5f), Vector3.down), BloodMapUtil.SplatSize._32);

            Assert.Equal(BloodMapPixel.Blood, map.GetPixel(new Vector2(0.75f, 0.25f)));
            Assert.Equal(BloodMapPixel.None, map.GetPixel(new Vector2(0.25f, 0.75f)));
            Assert.True(map.Dirty);
        }

        // The "Sam's King Bloodmap" step gives each placed room's blood-mapped renderers a blood map and hands it to their
        // material; the start room is left without.
        [Fact]
        public void BloodMapStepSetsUpThePlacedRoomsMaps()
        {
            foreach (var room in new[] { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" })
                LevelRooms.Furnishings[room] = node =>
                {
                    var floor = node.transform.Find("Floor").gameObject;
                    var mesh = new Mesh();
                    mesh.vertices = new[] { new Vector3(-1, 0.3f, -1), new Vector3(-1, 0.3f, 1), new Vector3(1, 0.3f, 1) };
                    mesh.uv = new[] { Vector2.zero, Vector2.up, Vector2.one };
                    mesh.triangles = new[] { 0, 1, 2 };
                    floor.AddComponent<MeshFilter>().sharedMesh = mesh;
                    floor.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                    floor.AddComponent<BloodMapTexture>();
                };
            var manager = LevelHost.NewManager("1234");
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var geo = manager.CurrentGeoGenerator;
            foreach (var room in geo.CurrentlyPlacedNodes)
            {
                var map = room.GetComponentInChildren<BloodMapTexture>();
                var material = map.GetComponent<MeshRenderer>().sharedMaterial;
                bool start = room == geo.StartNode;
                Assert.Equal(start ? null : map.Texture, material.GetTexture("_BloodMap"));
                Assert.Equal(start ? -1 : BloodMapUtil._BloodMapResolution, map.Resolution);
            }
        }
    }
}
