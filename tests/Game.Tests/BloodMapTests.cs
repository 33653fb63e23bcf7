using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BloodMapTests : SceneTest
    {
        // From the start: level 1's rooms have their floors blood-mapped by the level's bloodmap step; the shotgun taken in
        // the hub, the player shoots a room's grunt dead, and the blood its hits spray lands in that room's floor's map.
        [Fact]
        public void ShotGruntsBloodLandsInItsRoomsFloorBloodMap()
        {
            LevelContentsTests.Run(1, "1");
            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            StartTests.Press("Reload", 60);
            var rooms = Object.FindObjectsOfType<LevelNode1>();
            System.Func<Component, LevelNode1> roomOf = c => rooms.FirstOrDefault(n => n.GetComponent<BoxCollider>().bounds.Contains(c.transform.position + Vector3.up));
            var grunt = Object.FindObjectsOfType<Mitch_Controller>().First(e => e.name.EndsWith("(Clone)") && roomOf(e) != null && roomOf(e).name != "End");   // the end room's exit would build the next level
            var map = roomOf(grunt).transform.Find("Floor").GetComponent<BloodMapTexture>();
            Assert.Equal(BloodMapUtil._BloodMapResolution, map.Resolution);
            Assert.Equal(0, BloodMaps.BloodTexels(map));

            UnityEngine.Input.SetButton("Shoot", true);
            for (int i = 0; i < 900 && !grunt.isDead; i++)
            {
                if (i % 45 == 0) LevelEnemyContents.StandBefore(grunt.gameObject);
                Engine.RunFrames(1);
            }
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(120);   // the last drops fall
            Assert.True(grunt.isDead);
            Assert.True(BloodMaps.BloodTexels(map) > 0);
        }
    }
}
