using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelSetPieceTests : SceneTest
    {
        // A hall's walls are rock and its ceiling a ProBuilder mesh; ore, stalactite and letter spawners baked in it keep
        // spots on their own surfaces by their rules.
        [Fact]
        public void SpawnablePropsBakeOnTheirSurfaces()
        {
            var rock = new Material(Shader.Find("Standard"));
            var ore = LevelRooms.Prefab("Ore", go => { var o = go.AddComponent<SpawnableOre>(); o.MatsICanSpawnOn = new[] { rock }; o.PizzaSauce = new Material(Shader.Find("Standard")); });
            var stalactite = LevelRooms.Prefab("Stalactite", go => go.AddComponent<SpawnableStalactite>().maxDist = 6.5f);
            var letter = LevelRooms.Prefab("Letter", go => go.AddComponent<SpawnableLetter>());
            var room = LevelRooms.BuildRoom("Big Room");
            foreach (Transform t in room.transform)
                if (t.name.StartsWith("Wall")) t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = rock;
            room.transform.Find("Ceiling").gameObject.AddComponent<pb_Object>();
            room.transform.position = new Vector3(40, 0, 0);

            var ores = LevelRooms.BakeSpawner(room, ore).AllSpawns;
            Assert.NotEmpty(ores);
            Assert.All(ores, s => Assert.Equal(2.3f, s.Position.y, 2));
            Assert.All(ores, s => Assert.Equal(9.55f, Mathf.Max(Mathf.Abs(s.Position.x), Mathf.Abs(s.Position.z)), 2)); // 0.2 off a wall
            var stalactites = LevelRooms.BakeSpawner(room, stalactite).AllSpawns;
            Assert.NotEmpty(stalactites);
            Assert.All(stalactites, s => Assert.Equal(LevelRooms.Height - 1, s.Position.y, 2));
            var letters = LevelRooms.BakeSpawner(room, letter).AllSpawns;
            Assert.NotEmpty(letters);
            Assert.All(letters, s => Assert.True(Mathf.Abs(s.Position.y - 0.3f) < 0.01f && Mathf.Abs(s.Position.x) < 8.5f && Mathf.Abs(s.Position.z) < 8.5f)); // clear of walls
        }
    }
}
