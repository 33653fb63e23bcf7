using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The enemies that the first levels left unplaced, as the start's levels now hold them.
    public class EnemyPlacementTests : SceneTest
    {
        // An enemy from the asset a level's spawn task holds, placed before the player (who stands at z 10, facing it).
        static GameObject Placed(GameObject asset, Vector3 at)
        {
            var go = Object.Instantiate(asset, at, Quaternion.identity);
            go.transform.SetParent(null, true);
            return go;
        }

        // The complex's acid survivor screams at the player, runs at him and blows itself up by him.
        [Fact]
        public void ComplexAcidSurvivorScreamsRunsAtThePlayerAndBlowsUp()
        {
            var player = EnemyTests.Player();
            var go = Placed(ComplexEnemies.AcidSurvivorAsset(), new Vector3(0, 0, 0));
            var acid = go.GetComponent<SurvivorAcid_Controller>();
            Engine.RunFrames(60);
            Assert.Equal(0f, go.transform.position.z, 1);   // still screaming
            Engine.RunFrames(120);
            Assert.True(acid.AngerHasEnded);
            Assert.Equal("SurvivorAcid", HealthHandler.getHandler(player).lastDamage);   // its blast
            Assert.True(GameObject.Find("ExplodedLegs").activeInHierarchy);
            Assert.InRange(go.transform.position.z, 5f, 10f);
        }

        // The ranged survivor lays its laser on the player for a second, then its round hits him.
        [Fact]
        public void ComplexRangedSurvivorFocusesItsLaserThenShootsThePlayer()
        {
            var player = EnemyTests.Player();
            var go = Placed(ComplexEnemies.RangedSurvivorAsset(), new Vector3(0, 0, 3));
            Engine.RunFrames(30);
            Assert.True(go.transform.Find("Gun/LaserSight").gameObject.activeInHierarchy);
            Assert.Equal("", HealthHandler.getHandler(player).lastDamage);
            Engine.RunFrames(60);
            Assert.NotEqual("", HealthHandler.getHandler(player).lastDamage);   // its round
        }
    
        // A canyon wall hive, killed, leaves its husk, which spills scrap pieces.
        [Fact]
        public void ADeadWallHivesHuskSpillsScrap()
        {
            EnemyTests.Player();
            var hive = Placed(TallRooms.WallHive(), new Vector3(0, 1, 0)).GetComponent<Hive1>();
            hive.DeadHive.GetComponent<DeadHiveScrap>().DropChance = 1f;   // the one hive in two that spills
            Engine.RunFrames(2);
            var health = HealthHandler.getHandler(hive.gameObject);
            health.sendDamage(health.gameObject, health, "Bullet", 100f);
            Engine.RunFrames(240);
            Assert.NotNull(GameObject.Find("DeadHive(Clone)"));
            Assert.InRange(Object.FindObjectsOfType<Scrap>().Count(s => s.name == "Scrap(Clone)"), 1, 3);
        }

        // The canyon's glutton runs at the player on its own path, stumbling now and then.
        [Fact]
        public void CanyonGluttonStumblesAsItRunsAtThePlayer()
        {
            var player = EnemyTests.Player();
            var go = Placed(LevelContents.Glutton2(), new Vector3(0, 0, 0));
            Assert.NotNull(go.GetComponent<Glutton_Path>());
            bool stumbled = false;
            for (int i = 0; i < 120; i++) { Engine.RunFrames(1); stumbled |= go.GetComponent<Animator>().GetBool("Stumble"); }
            Assert.True(stumbled);
            Assert.True(go.transform.position.z > 2f);
        }
    
        // The complex's test tubes: the evolution row's empty tube stands broken, and out of it comes the primitive
        // harvester (from Resources), which goes for the player.
        [Fact]
        public void ComplexTestTubesBrokenTubeLetsOutThePrimitiveHarvester()
        {
            var player = EnemyTests.Player();
            var set = TestTubes.Set(new Vector3(0f, 3f, 0f));
            Engine.RunFrames(2);
            Assert.True(set.Tubes[2].TubeGlass[1].activeSelf);   // shattered
            Assert.False(set.Tubes[0].TubeGlass[1].activeSelf);
            var harvester = Object.FindObjectsOfType<PrimitiveHarvester_Controller>().Single(h => h.name == "primitive_harvester2(Clone)");
            Engine.RunFrames(180);
            Assert.Equal("MELEE", HealthHandler.getHandler(player).lastDamage);
        }

        // The broken tube shot until it dies stays shattered: its whole glass does not come back.
        [Fact]
        public void ComplexTestTubesBrokenTubeStaysShatteredWhenKilled()
        {
            EnemyTests.Player();
            var set = TestTubes.Set(new Vector3(0f, 3f, 0f));
            Engine.RunFrames(2);
            var tube = set.Tubes[2];
            var hh = HealthHandler.getHandler(tube.gameObject);
            hh.sendDamage(StrafeMan_Controller.playerGameObject, hh, "Bullet", 100f);
            Engine.RunFrames(2);
            Assert.True(tube.TubeGlass[1].activeSelf);
            Assert.False(tube.TubeGlass[0].activeSelf);
        }
    }
}
