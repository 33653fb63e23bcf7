/*
 * Scene tests for mini games and hub extras. They cover hub rewards driven by save flags, the
 * jukebox, the Strafegeon heart HUD and fader, and the Luftenstein spawn manager. They also run
 * three whole flows: the Glutton shrinking the player into the rats map, the hub's flower box into
 * Going Home, and the LuftMan winning at Luftenstein's exit. Components are mostly created
 * inactive, filled through public fields or the name-based Set helper, then activated, so their
 * start-up sees the finished setup. Scenes are driven with SceneManager.LoadScene followed by
 * ProcessPendingLoads or frame runs. Live wraps FindObjectsOfType to count what remains.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static MiniGameScenes;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class MiniGameTests : SceneTest
    {
        /// <summary>
        /// Thin wrapper used to count or scan live objects of a type after frames have run.
        /// </summary>
        static T[] Live<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

        [Fact]
        public void HubRewardsFollowTheSaveAndTheAllRewardNeedsEveryMode()
        {
            var save = STRAFESave.GetCachedSave();
            // The eight completion flags, all needed before the All reward switches on.
            var modes = new[] { "jobyWin", "luftCompleted", "jumpMapCompleted", "trappyCompleted", "ratsCompleted", "gungeonCompleted", "goingHomeCompleted", "weltelixCompleted" };
            // Clears every flag by name on the cached save, so the test starts with no mode done.
            foreach (var m in modes) Set(save, m, false);
            var hub = new GameObject("Hub").AddComponent<HubRewardController>();
            var cabinet = Go("TrappyCabinet"); cabinet.SetActive(false);
            var poster = Go("TrappyPoster");
            var statue = Go("AllStatue"); statue.SetActive(false);
            int allEvents = 0;
            // Finishing trappy should switch the cabinet on and the poster off.
            hub.trappy = new HubRewardController.HubReward { turnOn = new[] { cabinet }, turnOff = new[] { poster }, performEvent = new UnityEngine.Events.UnityEvent() };
            // The All reward switches the statue on and raises an event, counted in allEvents.
            hub.All = new HubRewardController.HubReward { turnOn = new[] { statue }, turnOff = new GameObject[0], performEvent = new UnityEngine.Events.UnityEvent() };
            hub.All.performEvent.AddListener(() => allEvents++);
            // The other seven rewards get empty on and off lists. Trappy and All are the only ones
            // that touch objects.
            foreach (var f in new[] { "joby", "luft", "jump", "rats", "gungeon", "goingHome", "weltelix" })
                Set(hub, f, new HubRewardController.HubReward { turnOn = new GameObject[0], turnOff = new GameObject[0] });

            // With no flag set, the cabinet stays off.
            Engine.RunFrames(2);
            Assert.False(cabinet.activeSelf);
            // The flag is flipped on the live save with no reload, and the controller picks it up
            // within two frames.
            save.trappyCompleted = true;
            Engine.RunFrames(2);
            Assert.True(cabinet.activeSelf);
            Assert.False(poster.activeSelf);
            // One mode done is not all modes, so the statue stays off.
            Assert.False(statue.activeSelf);

            foreach (var m in modes) Set(save, m, true);
            Engine.RunFrames(3);
            Assert.True(statue.activeSelf);
            // Three frames pass with every flag set, yet the event fires exactly once.
            Assert.Equal(1, allEvents);
        }

        [Fact]
        public void JukeboxPlaysAZonesSongsInTurnAndPowersOff()
        {
            var music = BuildMusicController(MusicController.Zone.Canyon);
            // Built on top of the canyon music controller above. ChangeSong drives that
            // controller's PrimarySource.
            var jukebox = BuildJukebox(0);
            Engine.RunFrames(2);

            // The jukebox's zone 1 is the canyon, and its first pick is C1 with a looping clip.
            jukebox.ChangeSong(1);
            Assert.Equal("BLACK CANYON", jukebox.ZoneName.text);
            Assert.Equal("C1", jukebox.SongName.text);
            Assert.Equal("Canyon loop 1", music.PrimarySource.clip.name);
            Assert.True(music.PrimarySource.isPlaying && music.PrimarySource.loop);
            // Song 1 of zone 1 lights song blip 4 and zone marker 1.
            Assert.True(jukebox.SongBlips[4].activeSelf && jukebox.ZoneSelected[1].activeSelf);

            // The same zone again moves to its next song; another zone starts from its first, intro first.
            jukebox.ChangeSong(1);
            Assert.Equal("C2", jukebox.SongName.text);
            Assert.False(jukebox.SongBlips[4].activeSelf);
            Assert.True(jukebox.SongBlips[5].activeSelf);
            // Zone 3's first song is A1, which starts on a non-looping intro clip.
            jukebox.ChangeSong(3);
            Assert.Equal("A1", jukebox.SongName.text);
            Assert.Equal("Complex intro 1", music.PrimarySource.clip.name);
            Assert.False(music.PrimarySource.loop);
            // After 70 frames the jukebox light has turned blue.
            Engine.RunFrames(70);
            Assert.Equal(Color.blue, jukebox.myLight.color);

            // Power off clears the music clip and the zone marker for the zone that was playing.
            jukebox.PowerOff();
            Assert.Null(music.PrimarySource.clip);
            Assert.False(jukebox.ZoneSelected[3].activeSelf);
        }

        [Fact]
        public void StrafegeonHeartsShowFullHalfAndEmptyHeartsAndTheFaderFades()
        {
            var hud = new GameObject("UI");
            // Kept inactive until the sprites and images below are set.
            hud.SetActive(false);
            var ui = hud.AddComponent<GameStrafeUIHeartController>();
            // Three separate 1x1 sprites, so the later sprite list compares them by reference.
            ui.FullHeart = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            ui.HalfHeart = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            ui.EmptyHeart = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            ui.FirstHeart = Go("Heart", ui.transform).AddComponent<Image>();
            ui.FadeImage = Go("Fade", ui.transform).AddComponent<Image>();
            ui.gameObject.SetActive(true);
            var player = new GameObject("Player").AddComponent<HealthHaver>();
            // Max 4 and current 2.5, written by name through Set.
            Set(player, "maximumHealth", 4f);
            Set(player, "currentHealth", 2.5f);

            // Worked: with 2.5 of 4, hearts one and two are full, heart three is half (0.5) and
            // heart four is empty.
            ui.UpdateHearts(player);
            // Leaves out the template heart, the fader and any disabled image, so only the drawn
            // hearts are counted.
            var hearts = ui.GetComponentsInChildren<Image>().Where(i => i != ui.FirstHeart && i != ui.FadeImage && i.enabled).ToList();
            Assert.Equal(4, hearts.Count);
            // Sorted by local x, so the sprite order is the left-to-right order on screen.
            var sprites = hearts.OrderBy(h => h.rectTransform.localPosition.x).Select(h => h.sprite).ToList();
            Assert.Equal(new[] { ui.FullHeart, ui.FullHeart, ui.HalfHeart, ui.EmptyHeart }, sprites);

            // A 0.5 fade over 40 frames must reach full black, alpha 1 to two decimals.
            ui.FadeToBlack(0.5f);
            Engine.RunFrames(40);
            Assert.Equal(1f, ui.FadeImage.color.a, 2);
            // The reverse fade brings alpha back to 0 within the same 40 frames.
            ui.FadeToBlack(0.5f, reverse: true);
            Engine.RunFrames(40);
            Assert.Equal(0f, ui.FadeImage.color.a, 2);
        }

        [Fact]
        public void LuftSpawnManagerPlacesEachEntryOnItsOwnMarkersAndClearsThem()
        {
            // An empty builder is enough for LoadScene to find the Luftenstein scene by name.
            SceneManager.SceneBuilders["Luftenstein"] = () => { };   // the mini game's scene, that the manager moves what it spawns to: empty here
            SceneManager.LoadScene("Luftenstein", LoadSceneMode.Additive);
            SceneManager.ProcessPendingLoads();
            var holder = PrefabHolder("Prefabs");
            var barrel = Go("Barrel", holder);
            var gun = Go("LFT_Machine Gun_Spawnable", holder);
            // Four barrel markers at x = 0, 3, 6, 9, y = 1000 and z = 0. The gun markers below sit
            // at z = 10, so an object's z shows which set it was placed on.
            for (int i = 0; i < 4; i++) Go("pSpawnBarrel" + i).transform.position = new Vector3(i * 3, 1000, 0);
            for (int i = 0; i < 3; i++) Go("pSpawnGun" + i).transform.position = new Vector3(i * 3, 1000, 10);
            var manager = new GameObject("Spawn Manager");
            // Inactive until the spawn list is set.
            manager.SetActive(false);
            var spawn = manager.AddComponent<LuftSpawnManager>();
            spawn.luftSpawn = new List<LuftSpawnManager.LuftSpawnables>
            {
                new LuftSpawnManager.LuftSpawnables { name = "Barrel", obj = barrel, min = 2, max = 3, spawners = new List<GameObject>() },
                new LuftSpawnManager.LuftSpawnables { name = "Gun", obj = gun, min = 5, max = 5, spawners = new List<GameObject>() },
            };
            manager.SetActive(true);
            Engine.RunFrames(2);

            var barrels = Live<GameObject>().Where(g => g.name.StartsWith("Barrel")).ToList();
            var guns = Live<GameObject>().Where(g => g.name.StartsWith("LFT_Machine")).ToList();
            Assert.InRange(barrels.Count, 2, 3);
            // Each barrel sits 0.775 above its marker's height of 1000, on the z = 0 barrel row.
            Assert.All(barrels, b => { Assert.Equal(1000.775f, b.transform.position.y, 3); Assert.Equal(0f, b.transform.position.z); });
            // Five guns asked for, three markers: only three are placed.
            Assert.Equal(3, guns.Count);
            Assert.All(guns, g => Assert.Equal(10f, g.transform.position.z));
            // Every marker is removed once spawning is done.
            Assert.DoesNotContain(Live<GameObject>(), g => g.name.Contains("pSpawn"));
            // The manager is gone too once it has placed everything.
            Assert.Null(Object.FindObjectOfType<LuftSpawnManager>());
        }

        [Fact]
        public void TheGluttonShrinksThePlayerIntoTheRatsMapAndClearingItRewardsHimBackInTheLevel()
        {
            SceneManager.LoadScene("Level");
            SceneManager.ProcessPendingLoads();
            var floor = new GameObject("Floor");
            // A 50 x 50 floor whose top face is at y = 0, under the player built at the origin.
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            EnemyPrefabs.JoinPlayer(player.gameObject);
            var level = new GameObject("LevelGen");
            level.SetActive(false);
            // Registered as the level's manager while inactive. Its SecretsInThisLevel count is
            // read after the rats map loads.
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            // The secret safe that finishing the rats map is expected to count as found.
            BuildSecretSafe(new Vector3(4f, 0.5f, 0f), out _);
            STRAFESave.GetCachedSave().ratsCompleted = false;
            var wizard = new GameObject("GluttonWizard");
            wizard.AddComponent<AudioSource>();
            wizard.AddComponent<GluttonWizard>();
            SceneManager.LoadScene("RatsMap", LoadSceneMode.Additive);
            Engine.RunFrames(2);
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.SecretsInThisLevel);

            // Sends the wizard the same message its melee-hit animation event would.
            wizard.SendMessage("AE_OnMeleeHitConfirm");
            Engine.RunFrames(4 * 60);
            var small = StrafeMan_Controller.playerComponent;
            // The shrunken player is a different controller from the original, which is switched
            // off meanwhile.
            Assert.NotSame(player, small);
            Assert.False(player.gameObject.activeSelf);
            Engine.RunFrames(60);
            Assert.Equal("StrafeRatsGun", small.myEventHandler.CurrentWeaponName.Get());
            // The rats map holds five enemies once the gun is handed over.
            Assert.Equal(5, Live<Enemy_Controller>().Length);

            // Every cheese eaten and every rat killed wins the map.
            foreach (var spawner in Live<RatsMapSpawner>()) spawner.StopSpawning();
            // 100 bullet damage per enemy, sent as if from the small player.
            foreach (var e in Live<Enemy_Controller>()) { var hh = HealthHandler.getHandler(e.gameObject); hh.sendDamage(small.gameObject, hh, "Bullet", 100f); }
            Engine.RunFrames(60);
            Assert.True(RatsMapController.TheController.AlreadyLeaving);
            // The rats gun is taken back as the map is left.
            Assert.Equal(0, small.myEventHandler.GetItemCount.Send("StrafeRatsGun"));
            Engine.RunFrames(8 * 60);

            // After eight more seconds the original controller is the player again.
            Assert.Same(player, StrafeMan_Controller.playerComponent);
            Assert.True(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("RatsMap"));
            Assert.Empty(Live<RatsMapController>());
            Assert.True(STRAFESave.GetCachedSave().ratsCompleted);
            // The win counted as the level's one secret.
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel);
            Engine.RunFrames(5 * 60);
            // Credits show five seconds after the return.
            Assert.NotEmpty(Live<Credits>());
        }

        [Fact]
        public void TheHubsFlowerBoxTakesThePlayerWithTheHandsIntoGoingHomeWhereHePicksUpItems()
        {
            var player = HubConsoleTests.Hub();
            var box = GameObject.Find("FlowerBox");
            // 1.75 below and 1.2 in front of the box along -z, close enough for it to become the
            // selected button.
            player.SetPosition(box.transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Assert.Same(box, player.selectedButton);

            // Without the hands the box does nothing; the flower puts them on.
            Press("Interact", 1);
            // Child 0 staying off means the box did not start the trip.
            Assert.False(box.transform.GetChild(0).gameObject.activeSelf);
            player.SetPosition(GameObject.Find("Flower").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            // Interact held for ten frames at the flower gives the player the FirewatchHands.
            Press("Interact", 10);
            Assert.Equal("FirewatchHands", player.myEventHandler.CurrentWeaponName.Get());
            player.SetPosition(box.transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Press("Interact", 1);
            Assert.True(box.transform.GetChild(0).gameObject.activeSelf);
            Engine.RunFrames(2 * 60);
            // Two seconds in, the volume is partway through its fade, between 0.1 and 0.9.
            Assert.InRange(AudioListener.volume, 0.1f, 0.9f);
            Engine.RunFrames(3 * 60);
            Assert.False(player.gameObject.activeSelf);
            var home = StrafeMan_Controller.playerComponent;
            Assert.NotSame(player, home);
            // Once Going Home's player has taken over, the volume is back to 1.
            Assert.Equal(1f, AudioListener.volume);

            // Past the intro, the photo in front of him goes into the inventory.
            Engine.RunFrames(6 * 60);
            Assert.Equal("Photo", home.selectedButton.name);
            Press("Interact", 1);
            // The pickup is the one and only inventory item.
            Assert.Equal("Photo", Assert.Single(GoingHome.TheGoingHome.Inventory).Name);
            Assert.StartsWith("Photo ", GoingHome.TheGoingHome.PromptText.text);
            Assert.Null(GameObject.Find("Photo"));
            Press(KeyCode.Tab, 5);   // the inventory shows the photo's description; its Back closes it
            Assert.Equal("A photo of home", GameObject.Find("ItemDescription").GetComponent<UnityEngine.UI.Text>().text);
            Press("Submit", 5);
            // Submit on the inventory's Back closes it.
            Assert.False(GoingHome.TheGoingHome.InventoryOpen);
            Press("Pause", 30);   // its player's pause menu, as the level's
            Assert.True(PauseMenuController.Paused);
        }

        // Interact pressed again at the flower box while the eyes close: Going Home is still loaded once.
        [Fact]
        public void TheFlowerBoxPressedTwiceDuringTheFadeLoadsGoingHomeOnce()
        {
            var player = HubConsoleTests.Hub();
            player.SetPosition(GameObject.Find("Flower").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Press("Interact", 10);
            player.SetPosition(GameObject.Find("FlowerBox").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            // The first press starts the fade. The second press below lasts five seconds, spanning
            // the eye-closing.
            Press("Interact", 60);
            Press("Interact", 5 * 60);
            // One GoingHome component and one scene named Going Home, however many presses came
            // in.
            Assert.Single(Live<GoingHome>());
            Assert.Equal(1, Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == "Going Home"));
        }

        [Fact]
        public void TheLuftManWinsAtLuftensteinsExitWhichGivesThePlayerBackAndOpensTheSafe()
        {
            SceneManager.LoadScene("Level");
            SceneManager.ProcessPendingLoads();
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            BuildSecretSafe(new Vector3(4f, 0.5f, 0f), out _);
            Go("ArcadeCabinet").AddComponent<Arcade>();
            STRAFESave.GetCachedSave().luftCompleted = false;
            // Luftenstein is registered 500 units along x, away from the level at the origin.
            RegisterLuftenstein(new Vector3(500f, 0f, 0f));
            Engine.RunFrames(10);

            // The cabinet's hand-over: the player steps out, the scene comes in and its LuftMan takes over.
            Enemy_Controller.Freeze();
            player.DisablePlayerForSecret(null);
            SceneManager.LoadScene("Luftenstein", LoadSceneMode.Additive);
            Engine.RunFrames(1);
            // The LuftMan root object is activated by hand once the additive load has run a frame.
            SceneManager.GetSceneByName("Luftenstein").GetRootGameObjects().Single(g => g.name == "LuftMan").SetActive(true);
            Engine.RunFrames(10);
            Assert.Same(LuftMan.TheLuftMan, GameObject.Find("LuftMan"));
            // The level player cannot pause while the LuftMan is in play.
            Assert.False(player.AllowPause);

            Press("Interact", 1);
            var exit = Object.FindObjectOfType<LuftExit>();
            // One Interact at the start is enough for the exit to report a win.
            Assert.True(exit.winning);
            Assert.True(GameObject.Find("LuftSuccess").GetComponent<SpriteRenderer>().enabled);
            // The LuftMan is moved far below the map, under y = -900.
            Assert.True(LuftMan.TheLuftMan.transform.position.y < -900f);
            // Four seconds plus five frames cover the hand-back.
            Engine.RunFrames(4 * 60 + 5);

            Assert.True(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("LuftMan"));
            // The arcade cabinet is removed once Luftenstein is won.
            Assert.Null(Object.FindObjectOfType<Arcade>());
            Assert.True(STRAFESave.GetCachedSave().luftCompleted);
            Assert.True(player.AllowPause);
            Engine.RunFrames(5 * 60);
            // Credits appear five seconds after the hand-back.
            Assert.NotEmpty(Live<Credits>());
        }

    }
}
