/*
 * Tests the settings menus and what they keep between runs: audio sliders turned into mixer
 * decibels, video settings reaching QualitySettings and Screen, weapon scale on the player, key
 * rebinding through Rewired maps, and TranslationHook text and textures. Each test starts with
 * NextRun.Start(). Persistence tests call it again after SettingsController.SaveSettings or a
 * rebind, then check what the following run reads back. Helpers build an audio controller with
 * five mixers, and a controls menu whose two keybinding cells are wired in by reflection.
 */
using System.Reflection;
using GUI_Objects;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : SceneTest
    {
        public SettingsTests() { NextRun.Start(); }

        // What the scene holds: a serialized private field.
        static void Set(object target, string field, object value)
        {
            // Sets an instance field by name, public or not. GetField returns null for a name it
            // cannot find, including private fields declared on a base class, and SetValue then
            // throws.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        // The Controllers prefab's audio controller with its mixer groups; each mixer exposes its level at 0 dB.
        static AudioMixer[] AddAudioController()
        {
            var audio = new GameObject("Controllers").AddComponent<AudioControllerStrafe>();
            // Builds five mixers, each exposing one named parameter at 0 dB. Their order (music,
            // SFX, main menu, in-menu, legacy SFX) is the order the tests index mixers by.
            var mixers = new AudioMixer[5];
            string[] names = { "MusicVolume", "SFXVolume", "MainMenuVolume", "InMenuVolume", "SoundVolume" };
            for (int i = 0; i < 5; i++) { mixers[i] = new AudioMixer(); mixers[i].SetFloat(names[i], 0f); }
            audio.MusicMixer = new AudioMixerGroup { audioMixer = mixers[0] };
            audio.SFXMixer = new AudioMixerGroup { audioMixer = mixers[1] };
            audio.MainMenuMixer = new AudioMixerGroup { audioMixer = mixers[2] };
            audio.InMenuMixer = new AudioMixerGroup { audioMixer = mixers[3] };
            audio.LegacySFXMixer = new AudioMixerGroup { audioMixer = mixers[4] };
            return mixers;
        }

        /// <summary>
        /// Asserts the parameter exists, so a wrong name fails the test instead of reading back 0.
        /// </summary>
        static float Db(AudioMixer m, string name) { float v; Assert.True(m.GetFloat(name, out v)); return v; }

        [Fact]
        public void AudioSlidersSetMixerDecibelsAndAreKeptForTheNextRun()
        {
            var mixers = AddAudioController();
            Engine.RunFrames(1);
            var menuGo = new GameObject("AudioMenu");
            menuGo.SetActive(false);
            var menu = menuGo.AddComponent<AudioSubMenuController>();

            // Slider 0.5 gives volume 0.5, so the music mixer expects 20 * log10(0.5), about -6.02
            // dB; slider 0.05 gives volume 0, which the mixer shows as -80 dB.
            menu.MusicSliderChange(0.5f);       // volume (0.5 - 0.05) / 0.9 = 0.5
            menu.SFXSliderChange(0.05f);        // volume 0: silence
            Assert.Equal(20f * Mathf.Log10(0.5f), Db(mixers[0], "MusicVolume"), 3);
            Assert.Equal(-80f, Db(mixers[1], "SFXVolume"));
            Assert.Equal(-100f, Db(mixers[3], "InMenuVolume"));
            Assert.Equal(0.5f, AudioControllerStrafe.MusicVolume, 3);
            SettingsController.SaveSettings();

            NextRun.Start();
            // The new mixers start at 0 dB again, so the -6.02 dB read below can only come from
            // settings loaded from the save.
            mixers = AddAudioController();
            Engine.RunFrames(1);                 // Start applies the saved settings to the mixers
            Assert.Equal(0.5f, SettingsController.MusicVolume, 3);
            Assert.Equal(20f * Mathf.Log10(0.5f), Db(mixers[0], "MusicVolume"), 3);
            // A saved silence reads back as full volume: the load takes 0 for "never set".
            Assert.Equal(1f, SettingsController.SFXVolume);
        }

        [Fact]
        public void VideoSettingsReachTheScreenAndAreAppliedAgainNextRun()
        {
            new GameObject("Video").AddComponent<VideoController>();
            Engine.RunFrames(1);
            // Each GetNextAALevel(level, true) steps one level up; two steps end at antialiasing 4
            // here. The last assert shows that a step past Eight wraps to None.
            SettingsController.AntiAliasing = VideoController.GetNextAALevel(SettingsController.AntiAliasing, true);
            SettingsController.AntiAliasing = VideoController.GetNextAALevel(SettingsController.AntiAliasing, true);
            SettingsController.VSync = true;
            SettingsController.FullScreen = false;
            // The 1366 x 700 request reaches the screen as 1366 x 769, since 1366 * 9 / 16 =
            // 768.375 rounds up to 769.
            SettingsController.ScreenResolution = new Resolution { width = 1366, height = 700 };
            SettingsController.FieldOfView = 130.6f;
            SettingsController.ApplyVideoSettings();
            SettingsController.SaveSettings();
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.Equal(1366, Screen.currentResolution.width);
            Assert.Equal(769, Screen.currentResolution.height);   // always 16:9, rounded up

            NextRun.Start();
            // Antialiasing and vSync are zeroed before the new VideoController, so the 4 and 1
            // read after a frame come from the saved settings.
            QualitySettings.antiAliasing = 0; QualitySettings.vSyncCount = 0;
            new GameObject("Video").AddComponent<VideoController>();
            Engine.RunFrames(1);
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.False(Screen.fullScreen);
            // The 130.6 field of view set above comes back as 120.
            Assert.Equal(120f, SettingsController.FieldOfView);
            Assert.Equal(VideoController.AALevels.None, VideoController.GetNextAALevel(VideoController.AALevels.Eight, true));
        }

        [Fact]
        public void SavedWeaponScaleIsAppliedToThePlayer()
        {
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            Engine.RunFrames(1);
            SettingsController.WeaponScale = 0.6f;
            // ApplyViewSettings passes the saved weapon scale to the player built above.
            SettingsController.ApplyViewSettings();
            Assert.Equal(0.6f, player.WeaponScale);
        }

        // The controls menu with two keybinding cells, for actions 3 and 4 bound on the keys given.
        static (ControlsSubMenuController menu, KeybindingCell[] cells) ControlsMenu(KeyCode first, KeyCode second)
        {
            // Binds actions 3 and 4 on player 0's keyboard map to the given keys on the positive
            // pole; cell i is later tied to action 3 + i.
            var player = ReInput.players.GetPlayer(0);
            var keyboard = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0, 0);
            keyboard.CreateElementMap(3, Pole.Positive, first, ModifierKeyFlags.None);
            keyboard.CreateElementMap(4, Pole.Positive, second, ModifierKeyFlags.None);

            var events = new GameObject("EventSystem").AddComponent<EventSystem>();
            var menuGo = new GameObject("ControlsMenu");
            menuGo.SetActive(false);
            var menu = menuGo.AddComponent<ControlsSubMenuController>();
            // EventSystem is assigned while the object is inactive, so the menu's Awake runs with
            // it set when the object is activated.
            menu.enabled = false;                // the test opens no player
            menu.EventSystem = events;
            menuGo.SetActive(true);
            Transform parent = menuGo.transform;
            // Makes two nested Grid objects under the menu; the rows go into the innermost one,
            // two levels down.
            for (int i = 0; i < 2; i++) { var g = new GameObject("Grid" + i); g.transform.SetParent(parent); parent = g.transform; }
            KeybindingCell[] cells = new KeybindingCell[2];
            for (int i = 0; i < 2; i++)
            {
                var row = new GameObject("Row" + i);
                row.transform.SetParent(parent);
                new GameObject("Back").AddComponent<Image>().transform.SetParent(row.transform);
                var cellGo = new GameObject("Cell" + i);
                cellGo.transform.SetParent(row.transform);
                var text = cellGo.AddComponent<Text>();
                var header = row.AddComponent<Header>();
                // Header's foreground field is set by name to the cell's Text, and the header
                // points back to the menu.
                Set(header, "ForegroundElement", text);
                header.CurrentMenuController = menu;
                cells[i] = cellGo.AddComponent<KeybindingCell>();
                cells[i].actionID = 3 + i;
                cells[i].pole = Pole.Positive;
                // cellText and cellInfo grow in step, so index i of each belongs to the same row
                // and action.
                menu.cellText.Add(text);
                menu.cellInfo.Add(cells[i]);
            }
            return (menu, cells);
        }

        [Fact]
        public void RebindingACellRewritesTheRewiredMapsAndIsKeptForTheNextRun()
        {
            // Starts with action 3 on F and action 4 on G; after one frame cell 0 shows "F".
            var (menu, cells) = ControlsMenu(KeyCode.F, KeyCode.G);
            Engine.RunFrames(1);
            Assert.Equal("F", menu.cellText[0].text);

            cells[0].StartKeybinding();
            Engine.RunFrames(1);                 // the click that opened binding is not taken as the key
            // G is held for one frame and released, which ends binding: action 3 moves to G and
            // action 4, which held G, is left unbound.
            UnityEngine.Input.SetKey(KeyCode.G, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.G, false);
            Assert.False(cells[0].keybinding);
            Assert.Equal("G", menu.cellText[0].text);
            Assert.Equal("", menu.cellText[1].text);   // the other cell on G lost its bind
            Assert.Equal("G", KeybindingCell.GetKeyName(3));
            Assert.Null(KeybindingCell.GetKeyName(4));

            // After a new run action 3 is still on G, so the rebinding was saved.
            NextRun.Start();
            Assert.Equal("G", KeybindingCell.GetKeyName(3));
        }

        [Fact]
        public void RebindingToAKeyThatAnotherCellShowsFromTheStartTakesItFromThatCell()
        {
            var (menu, cells) = ControlsMenu(KeyCode.F, KeyCode.LeftControl);
            Engine.RunFrames(1);

            cells[0].StartKeybinding();
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.LeftControl, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.LeftControl, false);
            Assert.False(cells[0].keybinding);
            // The cell shows GetKeyString's text for LeftControl rather than the raw key name, and
            // action 4 gives up the key.
            Assert.Equal(KeybindingCell.GetKeyString("LeftControl"), menu.cellText[0].text);
            Assert.Equal("", menu.cellText[1].text);   // the other cell on Left Control lost its bind
            Assert.Null(KeybindingCell.GetKeyName(4));
        }

        [Fact]
        public void TranslationHookShowsTheKeyTextAndTheTextureOfTheChosenLanguage()
        {
            var go = new GameObject("Label");
            // The object stays inactive while the hook is set up, so the hook first runs with its
            // key, affixes, extra keys and upper-case flag already in place.
            go.SetActive(false);
            var text = go.AddComponent<Text>();
            var hook = go.AddComponent<TranslationHook>();
            hook.Key = "0033";
            hook.Prefix = "[";
            hook.Suffix = "]";
            hook.ExtraKeys = new TranslationHook.KeyStruct[] { new TranslationHook.KeyStruct { Key = "0034", Suffix = "!" } };
            hook.ForceToUpperCase = true;
            go.SetActive(true);
            Assert.Equal("[0033]0034!", text.text);   // the language files are art: a missing key shows itself

            // Language index 3 picks the fourth localized texture, "lang3", once the sign is
            // activated.
            SettingsController.Language = 3;
            var sign = new GameObject("Sign");
            sign.SetActive(false);
            var rend = sign.AddComponent<MeshRenderer>();
            rend.material = new Material(Shader.Find("Standard"));
            var signHook = sign.AddComponent<TranslationHook>();
            signHook.ReplaceTexture = true;
            signHook.LocalizedTextures = new Texture[6];
            for (int i = 0; i < 6; i++) signHook.LocalizedTextures[i] = new Texture2D(1, 1) { name = "lang" + i };
            sign.SetActive(true);
            Assert.Equal("lang3", rend.material.mainTexture.name);
            Assert.Equal("de", SettingsController.LanguageString);
        }
    }
}
