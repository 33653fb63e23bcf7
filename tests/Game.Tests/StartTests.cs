using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : SceneTest
    {
        // The start's own classes: an exception thrown from one of them means the scene's data or the menu code broke.
        static readonly string[] StartClasses = { "SceneLoader", "MainMenuController", "MainMenuNavTarget", "MenuManager", "BaseMenuController", "Header", "PauseMenuController", "PauseAnimator", "DoomStyleWipe", "MusicController", "UICameraSetup" };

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
            var thrown = log.Split('\n').Where(l => l.TrimStart().StartsWith("at ") && StartClasses.Any(c => l.Contains(" " + c + "."))).ToArray();
            Assert.True(thrown.Length == 0, string.Join("\n", thrown));
        }

        static bool SceneManagerHas(string name) { return UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded; }

        [Fact]
        public void KeysMoveTheMenuAndPlayStartsARunThroughTheWipe()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            var menu = MainMenuController.TheMainMenuController;
            var lamp = menu.GetComponentsInChildren<SimpleFlicker>(true).Single();
            var player = StrafeMan_Controller.playerComponent;
            Assert.False(player.GetComponent<vp_FPInput>().enabled);

            Press(KeyCode.LeftArrow);
            Assert.True(lamp.enabled);
            Press(KeyCode.RightArrow);
            Assert.False(lamp.enabled);
            Press("Submit", 400);

            Assert.Null(MainMenuController.TheMainMenuController);
            Assert.False(MainMenuController.ActiveAndEnabled);
            Assert.True(player.GetComponent<vp_FPInput>().enabled);
            Assert.Null(player.GetComponentInChildren<DoomStyleWipe>(true));
            Assert.Equal(MusicController.Zone.Hub, MusicController.TheMusicController.CurrentTrackZone);
            Assert.True(MusicController.TheMusicController.PrimarySource.isPlaying);
        }
    }
}
