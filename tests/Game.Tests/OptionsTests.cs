using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class OptionsTests : SceneTest
    {
        public OptionsTests() { NextRun.Start(); }

        // The game scene as the loader hands over to it (the settings' start-up method runs as it loads), and its options
        // menu entered as the main menu's lamp enters it.
        static void OpenOptions()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(FirstScene.Game);
            UnityEngine.SceneManagement.SceneManager.ProcessPendingLoads();
            LevelGenManager.TheLevelGenManager.enabled = false;   // the level behind the menu is not these tests' part
            Engine.RunFrames(10);                                 // the player makes the menu manager 0.1 s in
            MenuManager.Instance.EnterFullOptionsMenu();
            Engine.RunFrames(2);
        }

        static void Click(string name) { MurderzoneDeathAndConnectorTests.Click(name); Engine.RunFrames(5); }
        static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        // What the start prints while it runs.
        static string Output(Action run)
        {
            var was = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { run(); } finally { Console.SetOut(was); }
            return log.ToString();
        }

        // The audio, video and controls pages each set their values; leaving a page saves them and the next start shows them.
        [Fact]
        public void OptionsPagesSetTheirValuesAndTheNextStartShowsThem()
        {
            OpenOptions();
            Click("Audio");
            Click("Subtitles");
            Click("Video");                                      // leaving the audio page saves it
            Click("Fullscreen");
            Click("AntiAliasing");
            Click("Controls");
            Click("Invert");
            Click("Audio");                                      // leaving the controls page saves it

            NextRun.Start();
            OpenOptions();
            Click("Audio");
            Assert.True(SettingsController.Subtitles);
            Assert.Equal("0033", Shown("SubtitlesStatus"));
            Click("Video");
            Assert.False(SettingsController.FullScreen);
            Assert.Equal("0034", Shown("FullscreenStatus"));
            Assert.Equal("[2X]", Shown("AntiAliasingStatus"));
            Click("Controls");
            Assert.True(InputController.Invert);
            Assert.Equal("0033", Shown("InvertStatus"));
        }

        // The settings' start-up method runs at the start and brings the Controllers asset: Mute silences the mixers.
        [Fact]
        public void StartBringsTheAudioControllerWhoseMuteSilencesTheMixers()
        {
            string log = Output(() => { OpenOptions(); Click("Audio"); Click("MuteAll"); });
            Assert.True(AudioControllerStrafe.Mute);
            Assert.Equal(0f, AudioListener.volume);
            float db;
            Assert.True(UnityEngine.Object.FindObjectOfType<AudioControllerStrafe>().MusicMixer.audioMixer.GetFloat("MusicVolume", out db));
            Assert.Equal(-80f, db);
            Assert.Equal("0033", Shown("MuteAllStatus"));
            Assert.DoesNotContain("not yet instantiated", log);
        }

        // The mouse wheel over a slider steps it a notch at a time, and its setting with it.
        [Fact]
        public void TheWheelOverTheMusicSliderStepsItsVolume()
        {
            OpenOptions();
            Click("Audio");
            var slider = GameObject.Find("MusicVolumeSlider");
            for (int i = 0; i < 3; i++)
                ExecuteEvents.ExecuteHierarchy(slider, new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0f, -1f) }, ExecuteEvents.scrollHandler);
            Assert.Equal(0.65f, slider.GetComponent<LoFiSlider>().SliderValue, 3);   // 0.95 down three pips
            Assert.Equal(0.6f / 0.9f, SettingsController.MusicVolume, 3);
            Assert.Equal(0.6f / 0.9f, AudioControllerStrafe.MusicVolume, 3);
        }

        // On a new save the Controls page shows each cell's default key; binding Space's cell onto E clears E's cell.
        [Fact]
        public void ControlsPageShowsTheDefaultKeysAndARebindClearsTheKeysOtherCell()
        {
            OpenOptions();
            Click("Controls");
            Assert.Equal(new[] { "W", "0564", "E", "0565" }, new[] { "BindWKey", "BindSpaceKey", "BindEKey", "BindMouse0Key" }.Select(Shown));
            Click("BindSpace");
            UnityEngine.Input.SetKey(KeyCode.E, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.E, false);
            Assert.Equal("E", Shown("BindSpaceKey"));
            Assert.Equal("", Shown("BindEKey"));
        }

        // A start with German saved: every translated text takes the German pixel font, and nothing throws.
        [Fact]
        public void GermanSavedStartsWithoutFaultInGermanFonts()
        {
            SettingsController.Language = 3;
            SettingsController.SaveSettings(true);
            NextRun.Start();
            string log = Output(() => { OpenOptions(); Click("Gameplay"); });
            Assert.DoesNotContain("Exception", log);
            Assert.Equal("[0466]", Shown("LanguageName"));
            Assert.Equal("pixelmix_micro_Deutsch", GameObject.Find("ScreenShakeStatus").GetComponent<Text>().font.name);
        }

        // An achievement unlocked shows Steam's overlay line once.
        [Fact]
        public void AnAchievementUnlockedShowsTheOverlaysLineOnce()
        {
            OpenOptions();   // the game scene, whose Achievements manager unlocks through Steam
            string log = Output(() =>
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.FEAR_OF_FLYING);
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.FEAR_OF_FLYING);
            });
            Assert.Equal("[Steam overlay] Achievement unlocked: FEAR_OF_FLYING" + Environment.NewLine, log);
        }
    }
}
