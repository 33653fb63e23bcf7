using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : SceneTest
    {
        internal static void Press(KeyCode key, int frames = 30) { UnityEngine.Input.SetKey(key, true); Engine.RunFrames(1); UnityEngine.Input.SetKey(key, false); Engine.RunFrames(frames); }
        internal static void Press(string button, int frames = 30) { UnityEngine.Input.SetButton(button, true); Engine.RunFrames(1); UnityEngine.Input.SetButton(button, false); Engine.RunFrames(frames); }

        static string Run(Action body)
        {
            var was = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { body(); } finally { Console.SetOut(was); }
            return log.ToString();
        }

        [Fact]
        public void FirstScenePlaysIntroThenShowsMenuOverGeneratedLevel()
        {
            SceneLoader.firstStarted = false;
            var log = Run(() => { FirstScene.Load(); Engine.RunFrames(600); });

            var menu = MainMenuController.TheMainMenuController;
            Assert.NotNull(menu);
            Assert.True(MainMenuController.ActiveAndEnabled);
            Assert.NotNull(MenuManager.Instance);
            Assert.NotNull(LevelGenManager.TheLevelGenManager);
            Assert.NotNull(GameObject.Find("LevelNode1") ?? (UnityEngine.Object)UnityEngine.Object.FindObjectOfType<LevelNode1>());
            Assert.True(menu.GetComponent<AudioSource>().isPlaying);
            Assert.False(SceneManagerHas(FirstScene.Loader));
            var level = LevelGenManager.TheLevelGenManager;   // laid out, scanned, then held at "Wait For Difficulty" while the menu is up
            Assert.True(level.isGenerating);
            Assert.Equal(level.GetTotalSteps - 3, level.GetCurrentStep);
            NoStack(log);
        }

        // An exception anywhere on the start path (scene data, menu, level, player) is logged with its stack.
        static void NoStack(string log)
        {
            var thrown = log.Split('\n').Where(l => l.TrimStart().StartsWith("at ")).ToArray();
            Assert.True(thrown.Length == 0, string.Join("\n", thrown));
        }

        static bool SceneManagerHas(string name) { return UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded; }

        [Fact]
        public void KeysMoveTheMenuAndPlayStartsARunThroughTheWipe()
        {
            StrafeMan_Controller player = null;
            System.IO.File.WriteAllText(Application.persistentDataPath + "/seeds.txt", "1");   // the game's seed list: one layout
            NoStack(Run(() =>
            {
                FirstScene.Load();
                Engine.RunFrames(400);
                foreach (var closet in UnityEngine.Object.FindObjectsOfType<MonsterCloset>()) closet.enabled = false;   // filled behind the menu: kept shut, as a closet opens at a distance drawn from a clock-seeded Random
                var lamp = MainMenuController.TheMainMenuController.GetComponentsInChildren<SimpleFlicker>(true).Single();
                player = StrafeMan_Controller.playerComponent;
                Assert.False(player.GetComponent<vp_FPInput>().enabled);

                Press(KeyCode.LeftArrow);
                Assert.True(lamp.enabled);
                Press(KeyCode.RightArrow);
                Assert.False(lamp.enabled);
                Press("Submit", 400);
                for (int i = 0; i < 3000 && LevelGenManager.TheLevelGenManager.isGenerating; i++) Engine.RunFrames(1);   // steps run on a slice of real time
                UnityEngine.Random.InitState(0);   // the frames that took, and the seed list's pick (its clock seed), left Unity's Random anywhere
                foreach (var closet in UnityEngine.Object.FindObjectsOfType<MonsterCloset>()) closet.enabled = false;   // and those a slow layout placed later
            }));

            Assert.Null(MainMenuController.TheMainMenuController);
            Assert.False(MainMenuController.ActiveAndEnabled);
            Assert.True(player.GetComponent<vp_FPInput>().enabled);
            Assert.Null(player.GetComponentInChildren<DoomStyleWipe>(true));
            var level = LevelGenManager.TheLevelGenManager;
            Assert.False(level.isGenerating);
            Assert.Equal(level.GetTotalSteps, level.GetCurrentStep);
            // the run starts in the hub: the shotgun picked from its stand, then ahead into the teleporter, which puts the
            // player at level 1's teleport exit in the start room
            Assert.True(GameObject.Find("Hub").GetComponent<BoxCollider>().bounds.Contains(player.transform.position));
            player.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            Assert.Equal(StrafeMan_Controller.primaryGun.Shotgun, player.PrimaryWeapon);
            Assert.Equal("StrafeShotgun", player.myEventHandler.CurrentWeaponName.Get());
            var teleporter = UnityEngine.Object.FindObjectOfType<teleportActions>();
            player.SetPosition(teleporter.transform.position - Vector3.forward * 3f);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            for (int i = 0; i < 300 && !(teleporter.teleported && player.allowMovement); i++) Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Engine.RunFrames(30);
            var start = level.CurrentGeoGenerator.StartNode.GetComponent<BoxCollider>().bounds;
            var at = player.transform.position;
            Assert.True(start.Contains(at + Vector3.up), at + " not in the start room " + start);
            Assert.Equal(StrafeMan_Controller.primaryGun.Shotgun, player.PrimaryWeapon);
            Assert.Equal(LightingSceneAdjuster.TheLightingSceneAdjuster.IcarusRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);
            Assert.Contains(MusicController.TheMusicController.AmbienceSources, a => a.isPlaying && a.clip.name.StartsWith("IcarusAmbience"));

            foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy_Controller>()) enemy.gameObject.SetActive(false);   // the start room's Mitch, whose walk timed by the load may stand in his way
            UnityEngine.Input.SetKey(KeyCode.W, true);   // walks ahead, to the start room's door
            for (int i = 0; i < 90 && player.transform.position.z <= at.z + 1f; i++) Engine.RunFrames(1);
            Assert.True(player.transform.position.z > at.z + 1f, "walked from " + at + " to " + player.transform.position);
            Assert.Equal(at.x, player.transform.position.x, 1);
        }
    }
}
