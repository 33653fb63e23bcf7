using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class ScreenAndMenuTests : SceneTest
    {
        public ScreenAndMenuTests() { NextRun.Start(); }

        // FAMILY shows the terminal's picture revealed line by line under its loading sound; TAPE plays the movie with its
        // sound track and hands back to the start-up screen by itself when the track ends.
        [Fact]
        public void TerminalShowsAPictureDrawnInAndPlaysATapeThatEndsByItself()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
            var start = Object.FindObjectOfType<DOSMenuController>();
            var bloom = GameObject.Find("DOSScreenUICamera(Clone)").GetComponent<UnityStandardAssets.ImageEffects.Bloom>();

            DosTerminalTests.Type("family");
            var image = Object.FindObjectOfType<DOSImageController>();
            Assert.False(start.gameObject.activeInHierarchy);
            Assert.Same(image.Images[0], image.MyImage.sprite);
            Assert.Equal(new Vector2(200, 100), image.ImageBlocker.sizeDelta);
            Assert.Equal(3f, image.transform.localScale.x);          // a short picture is shown three times its size
            Assert.Equal(0.4f, bloom.bloomIntensity);
            Engine.RunSeconds(0.5f);
            float y = image.ImageBlocker.localPosition.y;
            Assert.InRange(y, -96f, -4f);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip == image.LoadingSound && a.loop);
            Engine.RunSeconds(8f);
            Assert.Equal(-100f, image.ImageBlocker.localPosition.y);
            Press("Cancel", 5);
            Assert.True(start.gameObject.activeInHierarchy);
            Assert.False(image.gameObject.activeInHierarchy);
            Assert.Equal(0f, image.ImageBlocker.localPosition.y);

            DosTerminalTests.Type("tape");
            var video = Object.FindObjectOfType<DOSVideoController>();
            Assert.Equal("Tape", video.PlayerAudio.clip.name);
            Assert.True(video.PlayerAudio.isPlaying && video.Movies[0].isPlaying);
            Assert.Equal(0.2f, bloom.bloomIntensity);
            Engine.RunSeconds(2f);
            Assert.False(video.Movies[0].isPlaying);
            Assert.True(video.gameObject.activeInHierarchy);          // held on its last frame...
            Engine.RunSeconds(1.6f);
            Assert.False(video.gameObject.activeInHierarchy);         // ...then back to the start-up screen
            Assert.True(start.gameObject.activeInHierarchy);
            Assert.False(video.PlayerAudio.isPlaying);
        }

        static void Click(string name)
        {
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            var go = GameObject.Find(name);
            UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            Engine.RunFrames(15);
        }

        static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        // The options lamp's gameplay page: screen shake and crosshair colour cycle (an old shake value is first put back
        // on the scale, the last colour wraps to white), and a language tick switches the game's language, which turns the
        // translated texts to that language's pixel font and shows the tutorial video's translated overlays.
        [Fact]
        public void GameplayPageCyclesItsOptionsAndALanguageTickTranslatesTextsAndTheTutorialOverlay()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            var video = new GameObject("TutorialVideo");
            var caption = FirstScene.Child(video, "Caption").AddComponent<Text>();
            FirstScene.Child(video, "Banner").AddComponent<Image>();
            video.AddComponent<TutorialVideoTranslation>();
            Engine.RunFrames(1);
            Assert.Equal(0f, caption.color.a);                  // English: the video's own words stand
            Press(KeyCode.LeftArrow);
            Press("Submit", 5);
            Click("Gameplay");
            Assert.True(Object.FindObjectOfType<GameplaySubMenuController>().isActiveAndEnabled);
            Assert.Equal("", Shown("ScreenShakeStatus"));       // the save's 1.0 is none of the four steps
            Click("ScreenShake");
            Assert.Equal(2f, SettingsController.ScreenShakeIntensityModifier);
            Assert.Equal("0436", Shown("ScreenShakeStatus"));
            Click("ScreenShake");
            Assert.Equal("0433", Shown("ScreenShakeStatus"));  // off
            SettingsController.CrosshairColor = 6;
            Click("Crosshair");
            Assert.Equal(0, SettingsController.CrosshairColor);
            Assert.Equal("0635", Shown("CrosshairStatus"));
            Click("PickupSwitch");
            Assert.False(SettingsController.PickupSwitch);

            Click("Deutsch");
            Assert.Equal(3, SettingsController.Language);
            Assert.Equal("de", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            Assert.Equal(new[] { "[ ]", "[ ]", "[ ]", "[X]", "[ ]", "[ ]" }, Object.FindObjectOfType<GameplaySubMenuController>().LanguageBlips.Select(b => b.text));
            Assert.Equal("[0466]", Shown("LanguageName"));
            Assert.Equal("pixelmix_micro_Deutsch", GameObject.Find("ScreenShakeStatus").GetComponent<Text>().font.name);
            Engine.RunFrames(1);
            Assert.Equal(1f, caption.color.a);
            Click("English");
            Assert.Equal("pixelmix_micro", GameObject.Find("PickupSwitchStatus").GetComponent<Text>().font.name);
            Assert.Equal(0f, video.GetComponentInChildren<Image>().color.a);
        }

        // A teleporter part lying near the player hints at it, the bracketed action given as the key bound to it; the hint
        // fades in, fades out when the player walks off, and is cut at once (and held off) while a notice is up.
        [Fact]
        public void ANearbyPartHintsWithTheBoundKeyFadesInAndOutAndGivesWayToANotice()
        {
            Resources.HostAssets["Localization/Language"] = () => new TextAsset("<root><data name=\"0010\"><value>PRESS [ACTION] TO TAKE IT</value></data></root>");
            Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, 0, 0).CreateElementMap(4, Rewired.Pole.Positive, KeyCode.E, Rewired.ModifierKeyFlags.None);
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            var player = PlayerRig.Build(new Vector3(0f, 0.5f, 0f)).GetComponent<StrafeMan_Controller>();
            var hint = MiniGameScenes.GiveDescriptionText(player).MyText;
            var notice = SaveTests.AddInstallingNotice();
            DoorPrefabs.TeleporterPart(new Vector3(0f, 1f, 6f), 0);
            Engine.RunFrames(2);
            Assert.Equal("PRESS E TO TAKE IT", hint.text);
            Assert.InRange(hint.color.a, 0.01f, 0.2f);
            Engine.RunSeconds(0.3f);
            Assert.Equal(1f, hint.color.a);

            player.SetPosition(new Vector3(0f, 0.5f, -6f));      // 12 away: out of the hint's reach
            Engine.RunSeconds(0.35f);
            Assert.Equal(0f, hint.color.a);
            player.SetPosition(new Vector3(0f, 0.5f, 0f));
            Engine.RunSeconds(0.35f);
            Assert.Equal(1f, hint.color.a);
            notice.ShowText(InstallingNotice.PacketTypes.JobyHawk);
            Engine.RunFrames(2);
            Assert.Equal(0f, hint.color.a);
        }

        // Stepping over the shop's threshold fades the level's track out for the shop's; stepping back out over it
        // fades the level's track back in from the sample it had reached.
        [Fact]
        public void TheShopThresholdSwapsTheLevelsTrackForTheShopsAndBackWhereItLeftOff()
        {
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            var player = PlayerRig.Build(new Vector3(0f, 0.5f, -8f)).GetComponent<StrafeMan_Controller>();
            var music = FirstScene.BuildMusic();
            music.setTrack(MusicController.Zone.Canyon, 3);
            music.Play(true);
            var door = new GameObject("MerchantDoor");
            door.SetActive(false);
            var shop = door.AddComponent<MerchantTriggers>();
            PlayerTrigger Trigger(string name, float z)
            {
                var t = FirstScene.Child(door, name, new Vector3(0f, 1f, z));
                var box = t.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(4f, 3f, 1f);
                var trigger = t.AddComponent<PlayerTrigger>();
                trigger.DestroySelf = false;
                return trigger;
            }
            shop.OutsideTrigger = Trigger("Outside", -2f);
            shop.EnterTrigger = Trigger("Threshold", 0f);
            shop.InsideTrigger = Trigger("Inside", 2f);
            door.AddComponent<Animator>();
            door.SetActive(true);
            Engine.RunSeconds(1f);
            int reached = music.CurrentSamples;
            Assert.True(reached > 0);

            foreach (var z in new[] { -2f, 0f, 2f }) { player.SetPosition(new Vector3(0f, 0.5f, z)); Engine.RunFrames(5); }
            Engine.RunSeconds(1.1f);
            Assert.Equal(MusicController.Zone.Shop, music.CurrentTrackZone);
            Assert.Equal(0, music.CurrentTrack);
            Assert.True(music.PrimarySource.isPlaying && music.PrimarySource.loop);

            foreach (var z in new[] { 0f, -2f }) { player.SetPosition(new Vector3(0f, 0.5f, z)); Engine.RunFrames(5); }
            Engine.RunSeconds(1.1f);
            Assert.Equal(MusicController.Zone.Canyon, music.CurrentTrackZone);
            Assert.Equal(3, music.CurrentTrack);
            Assert.InRange(music.CurrentSamples, reached, reached + 44100 * 2);
        }

        // The pad's stick moves the 3-D menu as the keys do: a push steps to the neighbour and turns the camera to it, a
        // held stick steps again only once per repeat interval (half a second), and moving the mouse hands back to the
        // mouse cursor.
        [Fact]
        public void AHeldPadStickStepsTheMainMenuOncePerRepeatAndTheMouseTakesOverAgain()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            var menu = MainMenuController.TheMainMenuController;
            var cam = menu.GetComponentInChildren<Camera>().transform;
            var targets = menu.GetComponentsInChildren<MainMenuNavTarget>();
            var cursor = GameObject.Find("MouseCursor");
            var lamp = menu.GetComponentsInChildren<SimpleFlicker>(true).Single();
            var screen = menu.GetComponentInChildren<textureAnimator>();
            System.Func<string, float> Off = n => Quaternion.Angle(cam.localRotation, Quaternion.Euler(targets.Single(t => t.name == n).LocalEulerTarget));

            UnityEngine.Input.SetAxis("Horizontal", 0.7f);
            Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Horizontal", 0f);
            Engine.RunFrames(40);
            Assert.False(cursor.activeSelf);
            Assert.True(Off("DOSComputer") < 0.5f, "facing " + cam.localEulerAngles);
            Assert.Equal(0f, screen.fps);

            UnityEngine.Input.SetAxis("Horizontal", -0.7f);
            Engine.RunFrames(1);
            Assert.Equal(3f, screen.fps);                        // the play screen lights up at once...
            Engine.RunSeconds(0.4f);
            Assert.False(lamp.enabled);                          // ...and the held stick waits out the repeat interval
            Engine.RunSeconds(0.2f);
            Assert.True(lamp.enabled);
            Assert.Equal(0f, screen.fps);
            Engine.RunSeconds(1f);                               // the lamp has no left neighbour: it stays
            Assert.True(lamp.enabled);
            Assert.True(Off("OptionsLamp") < 0.5f);
            UnityEngine.Input.SetAxis("Horizontal", 0f);
            UnityEngine.Input.SetAxis("Mouse X", 1f);
            Engine.RunFrames(1);
            Assert.True(cursor.activeSelf);
        }

        // Pausing a fresh run: the card's background plays its frames while the weapon camera's pixels coarsen and the card
        // grows, its hot keys dead till it stands open; the quick restart (not allowed yet) is greyed and skipped by the
        // navigation; leaving shrinks the card and rewinds the frames before the game resumes.
        [Fact]
        public void ThePauseCardAnimatesInUnderPixelsWithDeadHotKeysSkipsTheGreyedRestartAndAnimatesOut()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press("Submit", 400);
            var pix = GameObject.Find("WeaponCamera").GetComponent<Pixelize>();
            Press("Pause", 2);
            var anim = Object.FindObjectOfType<PauseAnimator>();
            var pause = Object.FindObjectOfType<PauseMenuController>();
            Assert.InRange(anim.GetComponent<Renderer>().material.mainTexture.name, "PauseFrame1", "PauseFrame6");
            Assert.Equal(0f, anim.pauseMenu.transform.localScale.y);
            Press(KeyCode.O, 60);                                  // Options' hot key, while the card opens
            Assert.Null(Object.FindObjectOfType<FullOptionsMenuController>());
            Assert.Equal("PauseFrame7", anim.GetComponent<Renderer>().material.mainTexture.name);
            Assert.Equal(8f, pix.resolution);
            Assert.True(PauseAnimator.AllowHeaderKeys);
            Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1f), pause.QuickRestartText.color);
            Press(KeyCode.DownArrow, 5);
            Press(KeyCode.DownArrow, 5);
            Assert.Equal("ExitToMenu", MenuManager.MenuManagerEventSystem.currentSelectedGameObject.name);

            Press("Cancel", 8);
            Assert.True(MenuManager.Instance.IsPaused());
            Assert.InRange(anim.pauseMenu.transform.localScale.y, 0f, 0.7f);
            Engine.RunFrames(60);
            Assert.False(MenuManager.Instance.IsPaused());
            Assert.True(anim.doneReversing);
            Assert.Equal("PauseFrame0", anim.GetComponent<Renderer>().material.mainTexture.name);
            Assert.Equal(1f, pix.resolution);
        }

        // The menu state machine on a death in a run: the game state hands over to the stats state, which shows the stats
        // screen and its camera with its first header picked, stops time and the player's input, and takes no Pause.
        [Fact]
        public void ADeathInARunTakesTheMenusToTheStatsStateWhichTakesNoPause()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press("Submit", 400);
            var player = StrafeMan_Controller.playerComponent;
            player.gameObject.AddComponent<beenInRoom>();           // the player prefab's room tracker, which shows the stats on death
            Engine.RunFrames(1);
            player.GetComponent<HealthHandler>().sendDamage(player.gameObject, player.GetComponent<HealthHandler>(), "Fire", 1000f);
            Engine.RunSeconds(3f);
            var stats = Object.FindObjectOfType<StatsScreenMenuController>();
            Assert.NotNull(stats);
            Assert.True(MenuManager.Instance.statsCamera.gameObject.activeInHierarchy);
            Assert.Equal("Continue", MenuManager.MenuManagerEventSystem.currentSelectedGameObject.name);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(player.myInput.AllowGameplayInput);
            Press("Pause", 60);
            Assert.False(MenuManager.Instance.IsPaused());
            Assert.True(stats.isActiveAndEnabled);
        }

        // The loading screen's tip: one of the zone's tips for its level or a global one, never the same twice, with the key
        // bound to the map put in; it goes once its minimum time is up and the level is built.
        [Fact]
        public void LoadingTipsSuitTheZoneNeverRepeatAndNameTheMapKey()
        {
            Rewired.ReInput.mapping.Actions.Add(new Rewired.InputAction(30, "Map"));
            Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, 0, 0).CreateElementMap(30, Rewired.Pole.Positive, KeyCode.Tab, Rewired.ModifierKeyFlags.None);
            FirstScene.Load();
            Engine.RunFrames(400);
            Press("Submit", 400);
            Assert.Equal(LevelGenManager.eCurrentZone.Icarus, LevelGenManager.CurrentZone);
            TipTextController.TipText Tip(string text, LevelGenManager.eCurrentZone zone, TipTextController.ZoneLevel level) =>
                new TipTextController.TipText { text = text, zone = zone, level = level };
            Text Screen()
            {
                var root = new GameObject("LoadingBars");
                var tip = FirstScene.Child(FirstScene.Child(FirstScene.Child(root, "Tip"), "Panel"), "Text");
                var text = tip.AddComponent<Text>();
                tip.AddComponent<TipTextController>().Tips = new[] {
                    Tip("Press MapKey for the map", LevelGenManager.eCurrentZone.Murderzone, TipTextController.ZoneLevel.Any),
                    Tip("Icarus one", LevelGenManager.eCurrentZone.Icarus, TipTextController.ZoneLevel.one),
                    Tip("Icarus two", LevelGenManager.eCurrentZone.Icarus, TipTextController.ZoneLevel.two),
                    Tip("Cave", LevelGenManager.eCurrentZone.Cave, TipTextController.ZoneLevel.Any) };
                Engine.RunFrames(1);
                return text;
            }
            var first = Screen();
            var second = Screen();
            Assert.Equal(new[] { "ICARUS ONE", "PRESS TAB FOR THE MAP" }, new[] { first.text, second.text }.OrderBy(t => t));
            Engine.RunSeconds(4.5f);
            Assert.True(first != null);
            Engine.RunSeconds(1f);
            Assert.True(first == null && second == null);
        }

        // The mini-map: each placed room's outline is hidden until the player has stood in the room (the start room, where
        // the hub's teleporter puts him), and the map camera on its boom over him keeps its default distance, looking down at
        // 45 degrees from the north-east.
        [Fact]
        public void TheMiniMapRevealsTheRoomUnderfootAndItsCameraHangsOverThePlayer()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            var level = LevelGenManager.TheLevelGenManager;
            var outlines = level.CurrentGeoGenerator.CurrentlyPlacedNodes.Select(n => n.MapUIOutline).ToArray();
            Assert.DoesNotContain(null, outlines);
            var player = StrafeMan_Controller.playerComponent;
            var boom = player.GetComponentInChildren<MapCamera>().transform;
            Press("Submit", 400);
            player.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunSeconds(2f);
            var room = player.CurrentRoom;
            Assert.Same(level.CurrentGeoGenerator.StartNode, room);
            Assert.True(room.MapUIOutline.activeSelf);
            Assert.Single(outlines, o => o.activeSelf);
            Assert.Equal(40f, Vector3.Distance(boom.position, player.transform.position), 0);
            Assert.True(Quaternion.Angle(Quaternion.Euler(45f, 45f, 0f), boom.rotation) < 0.5f);
            Assert.True(Vector3.Angle(Quaternion.Euler(45f, 45f, 0f) * Vector3.back, boom.position - player.transform.position) < 0.5f);
        }
    }
}
