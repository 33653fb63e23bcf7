using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TallRoomTests : SceneTest
    {
        static int Placed<T>() where T : Component { return Object.FindObjectsOfType<T>().Count(c => c.name.EndsWith("(Clone)")); }

        // From the start (seed 1), the canyon's first level (reached as the teleporter does) places its acid wretch, wall hives, old hive and
        // big jellyfish in its raised rooms, and the cave's first its carriers, all by the levels' own spawning.
        [Fact]
        public void CanyonAndCaveRaisedRoomsHoldTheirTallEnemies()
        {
            var manager = LevelContentsTests.Run(1, "1");
            LevelContentsTests.Canyon(manager);
            Assert.Equal(1, Placed<AcidWretch_Controller>());
            Assert.InRange(Placed<Hive1>(), 1, 2);
            Assert.InRange(Placed<BigJellyFish>(), 1, 2);
            Assert.Equal(1, Placed<Hive>());
            LevelEnemyContents.StandBefore(Object.FindObjectsOfType<Hive>().Single(h => h.name.EndsWith("(Clone)")).gameObject);
            Engine.RunFrames(600);   // the old hive, the player near, lets out jellies and blood bags
            Assert.NotEmpty(Object.FindObjectsOfType<BloodBag_Controller>().Where(b => b.name == "BloodBag(Clone)"));
            var wretch = Object.FindObjectsOfType<AcidWretch_Controller>().Single(w => w.name.EndsWith("(Clone)"));
            Assert.Contains(manager.CurrentGeoGenerator.CurrentlyPlacedNodes, r => r.GetComponent<BoxCollider>().size.y == TallRooms.CanyonHeight
                && r.GetComponent<BoxCollider>().bounds.Contains(wretch.transform.position));
            LevelContentsTests.Canyon(manager, 6);
            Assert.InRange(Placed<Carrier_Controller>(), 1, 3);
        }

        // From the start (seed 1), in the canyon's first level a wall hive the player stands under lets out a jellyfish when
        // its interval is up and it sees him, and the jellyfish flies off clear of the wall (it bursts only on what it meets).
        [Fact]
        public void CanyonWallHiveLetsOutAJellyfishThatFlies()
        {
            LevelContentsTests.Canyon(LevelContentsTests.Run(1, "1"));
            var hive = Object.FindObjectsOfType<Hive1>().First(h => h.name.EndsWith("(Clone)"));
            LevelEnemyContents.StandBefore(hive.gameObject);
            for (int i = 0; i < 1200 && hive.mySpawns.Count == 0; i++) Engine.RunFrames(1);
            var jelly = Assert.Single(hive.mySpawns);
            Assert.Equal("JellyFish(Clone)", jelly.name);
            Engine.RunFrames(10);
            Assert.True(jelly != null && Vector3.Distance(jelly.transform.position, hive.SpawnLocation.position) > 0f);
        }

        // Level 1 from the start (seed 1; the other enemies kept still): a rifle soldier the player stands before, woken, aims at
        // him; its animator's shot fires its round, which hurts him.
        [Fact]
        public void IcarusRifleSoldierShootsThePlayer()
        {
            LevelContentsTests.Run(1, "1");
            UnityEngine.Random.InitState(0);   // the seed list's pick seeds Unity's Random from the clock: the fight's draws fixed
            var soldier = Object.FindObjectsOfType<SoldierRifle_Controller>().First(s => s.name.EndsWith("(Clone)"));
            foreach (var other in Object.FindObjectsOfType<Enemy_Controller>().Where(e => e != soldier)) other.gameObject.SetActive(false);
            foreach (var closet in Object.FindObjectsOfType<MonsterCloset>()) closet.enabled = false;   // their gluttons kept in: a closet opens at a distance its Start drew
            var health = HealthHandler.getHandler(StrafeMan_Controller.playerGameObject);
            var shield = StrafeMan_Controller.playerComponent.GetComponent<PkShield>();
            float before = health.health + shield.shield;
            LevelEnemyContents.StandBefore(soldier.gameObject);
            var toPlayer = StrafeMan_Controller.playerGameObject.transform.position - soldier.transform.position;
            soldier.transform.rotation = Quaternion.LookRotation(new Vector3(toPlayer.x, 0, toPlayer.z));   // its spawn yaw drawn from the clock: a first shot past its 45 degrees misses
            Engine.RunFrames(2);
            Strafe_Utils.applyAudioAggro(StrafeMan_Controller.playerGameObject.transform.position, 20, 3);   // a shot's noise wakes it facing any way
            for (int i = 0; i < 600 && health.lastDamage != "Damage"; i++) Engine.RunFrames(1);
            Assert.Equal("Damage", health.lastDamage);                   // its round's hit
            Assert.True(health.health + shield.shield < before);
        }
    }
}
