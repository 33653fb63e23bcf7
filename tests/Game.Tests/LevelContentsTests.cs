using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelContentsTests : SceneTest
    {
        // The start's game scene at the given level (as `console setLevel` asks before it starts), Play pressed, run to its end.
        static LevelGenManager Run(int level)
        {
            LevelGenManager.forcedLevel = level;
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit");
            var manager = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && manager.isGenerating; i++) Engine.RunFrames(1);
            Assert.False(manager.isGenerating);
            return manager;
        }

        static int Placed<T>() where T : Component { return Object.FindObjectsOfType<T>().Count(c => c.name.EndsWith("(Clone)")); }

        // Level 1 (Icarus) spawns its task's grunts, rifle soldiers and crates on the placed rooms' baked spots.
        [Fact]
        public void IcarusLevelSpawnsItsEnemiesAndCratesInItsRooms()
        {
            var manager = Run(1);
            var rooms = manager.CurrentGeoGenerator.CurrentlyPlacedNodes;
            Assert.InRange(Placed<Mitch_Controller>(), 3, 5);
            Assert.InRange(Placed<SoldierRifle_Controller>(), 2, 3);
            Assert.InRange(Placed<ScrapCrate>(), 1, 2);
            Assert.All(Object.FindObjectsOfType<Enemy_Controller>().Where(e => e.name.EndsWith("(Clone)")), e => Assert.Contains(rooms,
                r => r.GetComponent<BoxCollider>().bounds.Contains(e.transform.position)));
        }
    }
}
