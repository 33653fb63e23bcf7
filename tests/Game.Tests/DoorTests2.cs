using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class DoorTests2 : SceneTest
    {
        // The game scene with a run started on the given seed (the game draws one from the clock when none is set): level 1
        // built and the player in its start room.
        static StrafeMan_Controller StartRun(string seed)
        {
            FirstScene.Register();
            ModeScenes.Register();
            var game = SceneManager.SceneBuilders[FirstScene.Game];
            SceneManager.SceneBuilders[FirstScene.Game] = () => { game(); Object.FindObjectOfType<LevelGenManager>().Seed = seed; };
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoads();
            Engine.RunFrames(400);
            Press("Submit", 30);
            var level = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && level.isGenerating; i++) Engine.RunFrames(1);   // steps run for a slice of real time a frame
            Engine.RunFrames(30);
            var me = StrafeMan_Controller.playerComponent;
            MiniGameScenes.GiveHubParts(me.gameObject);
            return me;
        }

        // Walking onto the shortcut pad to the canyon: the player is held and the view widens while level 1 is unloaded and the
        // canyon's first level (4) is built; once built the player is let go and, after the level's entry zoom, the view is back.
        [Fact]
        public void WalkingOntoAShortcutPadBuildsTheCanyonsFirstLevelAndGivesTheViewBack()
        {
            var me = StartRun("5");
            var level = LevelGenManager.TheLevelGenManager;
            var cam = me.myCamera.mainCamera;
            DoorPrefabs2.ShortcutPad(me.transform.position + new Vector3(0f, 1f, 3f), 4);
            Engine.RunFrames(2);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            for (int i = 0; i < 120 && LevelGenManager.CurrentLevel != 4; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            float widest = 0f;
            bool held = false;
            for (int i = 0; i < 3000 && (level.isGenerating || level.isUnloading || !me.allowMovement); i++)
            {
                Engine.RunFrames(1);
                widest = Mathf.Max(widest, cam.fieldOfView);
                held |= !me.allowMovement;
            }
            Assert.True(held);
            Assert.True(widest > SettingsController.FieldOfView + 20f);
            Assert.Equal(4, LevelGenManager.CurrentLevel);
            Assert.Equal(level.GetTotalSteps, level.GetCurrentStep);
            Assert.False(me.warpEffect.enabled);
            Engine.RunFrames(120);
            Assert.Equal(SettingsController.FieldOfView, cam.fieldOfView, 1);
        }
    }
}
