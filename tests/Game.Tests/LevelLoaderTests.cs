using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class LevelLoaderTests : SceneTest
    {
        // A canyon level whose end room (in by one doorway, on by the other) holds the exit area, its time running.
        static CanyonLoader Exit(int level, out LevelGenManager manager, out StrafeMan_Controller player)
        {
            CanyonLoader exit = null;
            LevelRooms.EndDoors("SN");
            LevelRooms.Furnishings["End"] = n => exit ??= JumpMap.CanyonExit(n.transform);
            manager = Level("65", out player, level);   // a seed whose level after the exit is laid at the first try: the plain generator's retry moves its start room
            MiniGameScenes.BuildLighting().transform.SetParent(manager.transform);
            manager.StartLevelTimer();
            Engine.RunFrames(30);
            return exit;
        }

        static bool Timing(LevelGenManager manager) => MiniGameScenes.Get<float>(manager, "_Time") != -1f;

        // The exit's entrance opens once no enemy is near; its loading trigger stops the level's time, locks the stat screen
        // and swaps the level around the room, which stays put as the next level's start (level 5 takes the cave-mouth
        // lighting); when that level is done the time runs again, and the exit door's button opens the way on.
        [Fact]
        public void CanyonExitSwapsTheLevelAroundItsRoomAndTheButtonOpensTheExitDoor()
        {
            var exit = Exit(4, out var manager, out var player);
            var room = exit.transform.root;
            var at = room.position;
            EnemyPrefabs.JoinPlayer(player.gameObject);
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), exit.transform.position + Vector3.right * 3f);
            enemy.SetActive(true);
            player.SetPosition(exit.EntranceDoor.transform.position);
            Engine.RunFrames(5);
            Assert.False(exit.EntranceDoor.GetComponent<Animator>().GetBool("Open"));
            Object.Destroy(enemy);
            Engine.RunFrames(15);
            Assert.True(exit.EntranceDoor.GetComponent<Animator>().GetBool("Open"));

            player.SetPosition(exit.transform.position);
            RunUntil(() => exit.Screen.Locked, 10);
            Assert.False(Timing(manager));
            Assert.False(exit.EntranceDoor.GetComponent<Animator>().GetBool("Open"));
            Assert.Equal(5, LevelGenManager.CurrentLevel);
            RunUntil(() => Timing(manager), 6000);
            Assert.Same(room.GetComponent<LevelNode1>(), manager.CurrentGeoGenerator.StartNode);
            Assert.Equal(at, room.position);

            var button = exit.GetComponentInChildren<StrafeButton>().transform;
            button.position = player.myCamera.transform.position + player.myCamera.transform.forward;
            Engine.RunFrames(5);
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(1);
            Assert.True(exit.ExitDoor.GetComponent<Animator>().GetBool("Open"));
            Engine.RunSeconds(8f);
            Assert.Equal(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonCaveRenderSettings.FogColor, RenderSettings.fogColor);
        }

        // Leaving level 5 the rain comes on; once level 6 is built, sources still playing a listed ambience play its
        // replacement through the player's mixer group.
        [Fact]
        public void LeavingForLevelSixBringsTheRainAndSwapsTheAmbience()
        {
            var exit = Exit(5, out var manager, out var player);
            var dry = AudioClip.Create("Wind", 44100, 1, 44100, false);
            var wet = AudioClip.Create("Rain", 44100, 1, 44100, false);
            exit.AmbiencesToSwap = new[] { new CanyonLoader.ReplaceAudio { InPlace = dry, SwapWith = wet } };
            var ambience = exit.gameObject.AddComponent<AudioSource>();
            ambience.clip = dry;
            var group = player.GetComponent<AudioSource>().outputAudioMixerGroup = FirstScene.Group("Ambience");   // the player prefab's
            player.SetPosition(exit.transform.position);
            RunUntil(() => exit.Screen.Locked, 10);
            Assert.True(player.RainEffect.activeSelf);
            RunUntil(() => Timing(manager), 6000);
            Assert.Same(wet, ambience.clip);
            Assert.True(ambience.isPlaying);
            Assert.Same(group, ambience.outputAudioMixerGroup);
        }
    }
}
