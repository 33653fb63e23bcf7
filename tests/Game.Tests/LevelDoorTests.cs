using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelDoorTests : SceneTest
    {
        static AnimationState Clip(GameObject leaf) { return leaf.GetComponent<Animation>()["DoorOpenClose"]; }

        // A zone's first level opens the start room's first hatch alone and numbers its doorway 1; the canyon's start room holds a jump pad that
        // throws the player who steps on it up into the room.
        [Fact]
        public void StartRoomMarksItsLevelAndItsJumpPadThrowsThePlayerUp()
        {
            var manager = ZoneLevelTests.ZoneLevel(4, out var player);
            var start = manager.CurrentGeoGenerator.StartNode;
            var hatches = start.GetComponentInChildren<HatchController>().Hatches;
            Assert.NotEqual(Quaternion.identity, hatches[0].transform.localRotation);
            Assert.Equal(Quaternion.identity, hatches[1].transform.localRotation);
            Assert.StartsWith("Door Number 1", start.GetComponentInChildren<DoorNumbers>().MeshRenderers[0].material.name);

            var pad = start.GetComponentInChildren<JumpPad>();
            player.SetPosition(pad.transform.position + Vector3.up * 0.1f);
            Engine.RunFrames(30);
            Assert.True(pad.FxObject.activeSelf);
            Assert.True(player.transform.position.y > pad.transform.position.y + 1f);
        }

        // The sliding door on an Icarus tee room's doorway opens its leaf's clip while the player stands in it and plays
        // it back once he has left.
        [Fact]
        public void IcarusSlidingDoorOpensForThePlayerAndShutsBehindHim()
        {
            ZoneLevelTests.ZoneLevel(1, out var player);
            var door = Object.FindObjectsOfType<Door_Open_Close>().First();
            var clip = Clip(door.animToTrigger);
            Engine.RunFrames(10);
            Assert.Equal(0f, clip.time);
            player.SetPosition(door.transform.position);
            Engine.RunFrames(60);
            Assert.True(clip.time > 0f && clip.time <= clip.length / 2 + 0.05f);
            float open = clip.time;
            LevelEconomyTests.EnemiesOff();   // a grunt come to him would hold it open
            player.SetPosition(door.transform.position + Vector3.up * 50f);
            Engine.RunFrames(30);
            Assert.True(clip.time < open);
        }

        // The complex elevator's door at its foot opens to the player while the platform stands there; once he has ridden
        // the platform up a storey the door sees it away and shuts, and the player back at the door calls it down again.
        [Fact]
        public void ComplexElevatorDoorOpensToThePlayerWhileThePlatformIsDownAndCallsItBack()
        {
            ZoneLevelTests.ZoneLevel(12, out var player, "99");
            var door = Object.FindObjectsOfType<ElevatorDoor>().First();
            var clip = Clip(door.animToTrigger);
            Engine.RunFrames(10);
            Assert.True(door.elevatorIsHere);
            player.SetPosition(door.transform.position);
            Engine.RunFrames(30);
            Assert.True(clip.time > 0f);

            LevelEconomyTests.EnemiesOff();
            player.SetPosition(door.platform.transform.position + Vector3.up * 0.3f);
            Engine.RunFrames(200);
            Assert.False(door.elevatorIsHere);
            Assert.Equal(0f, clip.time);
            Assert.True(player.transform.position.y > door.transform.position.y + 5f, player.transform.position.ToString());
            player.SetPosition(door.transform.position);
            Engine.RunFrames(200);
            Assert.True(door.elevatorIsHere);
            Assert.Equal(door.transform.position.y, door.platform.transform.position.y, 2);
        }

        // The complex elevator's door, opened to the player, shuts once he leaves it even when the platform has gone up
        // while he stood in it.
        [Fact]
        public void ComplexElevatorDoorShutsBehindThePlayerWhenThePlatformHasGone()
        {
            ZoneLevelTests.ZoneLevel(12, out var player, "99");
            var door = Object.FindObjectsOfType<ElevatorDoor>().First();
            var clip = Clip(door.animToTrigger);
            Engine.RunFrames(10);
            player.SetPosition(door.transform.position);
            Engine.RunFrames(30);
            Assert.True(clip.time > 0f);

            LevelEconomyTests.EnemiesOff();
            door.platform.transform.parent.GetComponent<ScriptedMovement>().play();   // called from the top
            for (int k = 0; k < 200 && door.elevatorIsHere; k++) Engine.RunFrames(1);
            Assert.False(door.elevatorIsHere);
            float open = clip.time;
            player.SetPosition(door.transform.position + Vector3.up * 50f);
            Engine.RunFrames(60);
            Assert.True(clip.time < open);
        }
    }
}
