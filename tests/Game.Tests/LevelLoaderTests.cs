using UnityEngine;
using Xunit;
using static Game.Tests.LevelSetPieceTests2;

namespace Game.Tests
{
    public class LevelLoaderTests : SceneTest
    {
        // The canyon's end room (in by one doorway, on by the other) holds the exit area: its entrance opens once no enemy is
        // near; the loading trigger stops the level's time, locks the stat screen and swaps the level around the room, which
        // stays put and becomes the next level's start (level 5 takes the cave-mouth lighting); when that level is done the
        // time runs again, and the exit door's button opens the way on.
        [Fact]
        public void CanyonExitSwapsTheLevelAroundItsRoomAndTheButtonOpensTheExitDoor()
        {
            CanyonLoader exit = null;
            LevelRooms.EndDoors("SN");
            LevelRooms.Furnishings["End"] = n => exit ??= JumpMap.CanyonExit(n.transform);
            var manager = Level("62", out var player, 4);
            var lighting = MiniGameScenes.BuildLighting();
            lighting.transform.SetParent(manager.transform);
            manager.StartLevelTimer();
            Engine.RunFrames(30);
            var room = exit.transform.root;
            var at = room.position;

            player.SetPosition(exit.EntranceDoor.transform.position);
            Engine.RunFrames(5);
            Assert.True(exit.EntranceDoor.GetComponent<Animator>().GetBool("Open"));
            player.SetPosition(exit.transform.position);
            RunUntil(() => exit.Screen.Locked, 10);
            Assert.Equal(-1f, MiniGameScenes.Get<float>(manager, "_Time"));
            Assert.False(exit.EntranceDoor.GetComponent<Animator>().GetBool("Open"));
            Assert.Equal(5, LevelGenManager.CurrentLevel);
            RunUntil(() => MiniGameScenes.Get<float>(manager, "_Time") != -1f, 6000);
            Assert.Same(room.GetComponent<LevelNode1>(), manager.CurrentGeoGenerator.StartNode);
            Assert.Equal(at, room.position);

            var button = exit.GetComponentInChildren<StrafeButton>().transform;
            button.position = player.myCamera.transform.position + player.myCamera.transform.forward;
            Engine.RunFrames(5);
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(1);
            Assert.True(exit.ExitDoor.GetComponent<Animator>().GetBool("Open"));
            Engine.RunSeconds(8f);
            Assert.Equal(lighting.CanyonCaveRenderSettings.FogColor, RenderSettings.fogColor);
        }
    }
}
