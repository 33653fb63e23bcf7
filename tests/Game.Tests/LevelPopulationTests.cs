using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelPopulationTests : SceneTest
    {
        // A rock spawner in a room whose floor has the rock's material: baking keeps floor spots only, in the room's space.
        [Fact]
        public void SpawnerBakesGroundSpotsAndRuntimeTestKeepsRocksApart()
        {
            var rock = LevelRooms.Prefab("Rock", go => go.AddComponent<RockSpawnable>()).GetComponent<RockSpawnable>();
            var stone = new Material(Shader.Find("Standard"));
            rock.MatsICanSpawnOn = new[] { stone };
            var room = LevelRooms.BuildRoom("Big Room");
            room.transform.position = new Vector3(50, 0, 0);
            room.transform.Find("Floor").gameObject.AddComponent<MeshRenderer>().sharedMaterial = stone;
            room.indexSelf();
            var spawner = room.gameObject.AddComponent<Spawner1>();
            spawner.ObjectToSpawn = rock.gameObject;
            spawner.MyNode = room;
            spawner.Spacing = 2f;
            spawner.StorageThreshold = 3f;
            spawner.OffSet = Vector3.one;
            Physics.queriesHitTriggers = false; // the project's physics setting: room bounds are triggers

            spawner.BakeSpawns(false);

            Assert.NotEmpty(spawner.AllSpawns);
            Assert.All(spawner.AllSpawns, s => Assert.Equal(0.3f, s.Position.y, 2));
            Assert.All(spawner.AllSpawns, s => Assert.True(Mathf.Abs(s.Position.x) < 10 && Mathf.Abs(s.Position.z) < 10));
            var spots = spawner.AllSpawns.Select(s => s.GetPositionInRoom()).ToList();
            Assert.All(spots, p => Assert.DoesNotContain(spots, q => q != p && Vector3.Distance(p, q) < 3f));

            room.FinalizePlacement();
            var first = spawner.AllSpawns[0];
            room.nodeClass = LevelNode1.NodeClass.B;
            Assert.False(rock.RuntimeSpawnTest(first, rock.gameObject));
            room.nodeClass = LevelNode1.NodeClass.A;
            Assert.True(rock.RuntimeSpawnTest(first, rock.gameObject));
            var placed = Object.Instantiate(rock.gameObject, first.GetPositionInRoom(), first.Rotation);
            room.giveOwner(placed.GetComponent<RockSpawnable>());
            Assert.False(rock.RuntimeSpawnTest(first, rock.gameObject));
        }
    }
}
