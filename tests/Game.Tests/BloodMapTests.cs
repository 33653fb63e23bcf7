using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BloodMapTests : SceneTest
    {
        // From the start: level 1's rooms have their floors blood-mapped by the level's bloodmap step; the shotgun taken in
        // the hub, the player shoots a room's grunt dead, and the blood its hits spray lands in that room's floor's map. The
        // grunt farthest from the start room: the corpse bursting there as the level starts throws gibs that can slide onto
        // the next room's floor (seed 1: the Big Room's, whose grunts are nearest).
        [Fact]
        public void ShotGruntsBloodLandsInItsRoomsFloorBloodMap()
        {
            var rooms = StartArmed();
            var geo = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
            System.Func<Component, LevelNode1> roomOf = c => rooms.FirstOrDefault(n => n.GetComponent<BoxCollider>().bounds.Contains(c.transform.position + Vector3.up));
            var grunt = Object.FindObjectsOfType<Mitch_Controller>().Where(e => e.name.EndsWith("(Clone)") && roomOf(e) != null && roomOf(e) != geo.EndNode)   // the end room's exit would build the next level
                .OrderByDescending(e => Vector3.Distance(e.transform.position, geo.StartNode.transform.position)).First();
            var map = roomOf(grunt).transform.Find("Floor").GetComponent<BloodMapTexture>();
            Assert.Equal(BloodMapUtil._BloodMapResolution, map.Resolution);
            Assert.Equal(0, BloodMaps.BloodTexels(map));

            Kill(grunt);
            Assert.True(BloodMaps.BloodTexels(map) > 0);
        }

        // From the start: a level 1 rifle soldier (a family given its gore by the level assets' builder) shot dead, the
        // killing blow landing on its chest: the game's death path breaks that body part off into a thrown gib piece.
        [Fact]
        public void LevelSoldierShotDeadBreaksItsHitChestIntoAGibPiece()
        {
            var rooms = StartArmed();
            var soldier = Object.FindObjectsOfType<SoldierRifle_Controller>().First(e => e.name.EndsWith("(Clone)") && rooms.Any(n => n.name != "End" && n.GetComponent<BoxCollider>().bounds.Contains(e.transform.position + Vector3.up)));
            var core = soldier.transform.Find("Core").GetComponent<GibSpawner>();
            var before = Object.FindObjectsOfType<GibStampSplatter>();   // the start room's dead grunt's burst head among them

            Kill(soldier);
            Assert.True(core.Gibed);
            Assert.Null(core.GetComponent<Collider>());   // broken off: the part's hit box is gone
            Assert.Contains(Object.FindObjectsOfType<GibStampSplatter>(), s => !before.Contains(s) && s.name.StartsWith("Gib") && s.GetComponent<Rigidbody>() != null);
        }

        // Level 1 from the start on seed 1, the shotgun taken in the hub and loaded: its rooms.
        static LevelNode1[] StartArmed()
        {
            LevelContentsTests.Run(1, "1");
            UnityEngine.Random.InitState(0);   // the seed list's pick seeds Unity's Random from the clock: the fight's draws fixed
            PkShield.godMode(new[] { "1" });   // the console's god mode: the level's shooters don't end the fight first
            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            StartTests.Press("Reload", 60);
            return Object.FindObjectsOfType<LevelNode1>();
        }

        // The shotgun fires at the enemy, the player brought before it every 15 frames and reloading every 5 s, until it dies; then its last
        // drops and pieces fall.
        static void Kill(Enemy_Controller enemy)
        {
            UnityEngine.Input.SetButton("Shoot", true);
            for (int i = 0; i < 1500 && !enemy.isDead; i++)
            {
                if (i % 15 == 0) LevelEnemyContents.StandBefore(enemy.gameObject);
                if (i % 300 == 299) StartTests.Press("Reload", 60);   // awake, it moves: shots miss and the clip runs dry
                Engine.RunFrames(1);
            }
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(120);
            Assert.True(enemy.isDead);
        }
    }
}
