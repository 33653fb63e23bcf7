using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static MiniGameScenes;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class GameModeTests5 : SceneTest
    {
        // The level's player in a canyon level, holding the letters (or not) and the parts for the trip to the jump map.
        static StrafeMan_Controller Level(int letters)
        {
            SceneManager.LoadScene("Level");
            SceneManager.ProcessPendingLoads();
            var floor = Go("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            var level = Go("LevelGen");
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            LevelGenManager.CurrentLevel = 5;
            JumpMap.GiveTripParts(player);
            JumpMap.GiveLetters(player.gameObject, letters);
            JumpMap.Register();
            return player;
        }

        static void Walk(float seconds)
        {
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunSeconds(seconds);
            UnityEngine.Input.SetAxis("Vertical", 0f);
        }

        // Holding all seven letters, the player walks into the canyon's exit: the screen goes white, the jump map loads and
        // its own player takes over; a checkpoint touched becomes the point a fall into the void returns him to, as one
        // more attempt, and the shot marks left in the map are swept away.
        [Fact]
        public void AllLettersAtTheCanyonExitOpenTheJumpMapWhereAFallReturnsToTheLastCheckpointTouched()
        {
            var player = Level(1);
            SaveTests.AddInstallingNotice();
            BuildLighting().CurrentDirectional = Go("Sun").AddComponent<Light>();
            JumpMap.CanyonExit(new Vector3(0f, 1f, 3f));
            Engine.RunFrames(2);
            Walk(1f);
            Engine.RunSeconds(12f);

            var map = JumpMapController.TheController;
            Assert.NotNull(map);
            Assert.False(player.gameObject.activeSelf);
            Assert.Equal("StrafeMan_jumpmap", StrafeMan_Controller.playerGameObject.name);
            Assert.Equal(JumpMap.Scene, SceneManager.GetActiveScene().name);
            Assert.All(JumpMap.Letters, n => Assert.Equal(0, player.myEventHandler.GetItemCount.Send(n)));
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel);
            Engine.RunSeconds(1.5f);                            // the entrance fade
            Assert.False(map.TransitionEffect.enabled);
            Assert.Equal(1f, AudioListener.volume);

            Walk(2.5f);                                         // over the start platform's checkpoint
            Assert.Equal(1, map.CurrentCheckpoint);
            Assert.Equal("Checkpoint Position #1", ReturnToCheckpoint.Checkpoint.name);
            var mark = Go("BulletHole");
            mark.AddComponent<JumpMapClearer>();
            Walk(2f);                                           // off its edge
            Engine.RunSeconds(4f);

            var me = StrafeMan_Controller.playerGameObject.transform.position;
            Assert.Equal(ReturnToCheckpoint.Checkpoint.position.z, me.z, 0);
            Assert.Equal(ReturnToCheckpoint.Checkpoint.position.y, me.y, 0);
            Assert.Equal(1, map.CurrentAttempt);
            Assert.True(mark == null);
            Assert.False(map.TransitionEffect.enabled);
        }
    }
}
