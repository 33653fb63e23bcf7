/*
 * Tests hub set pieces, either built by hand on a flat floor or reached in the real hub through
 * HubConsoleTests.Hub. The pieces are the secret safe paying out credits and one powerup, the
 * teleporter starting a level at its tube in a zone's lighting and ambience, and the dungeon game
 * console's win and loss paths. CartridgeAtTheConsole is the shared setup for both console tests.
 * Each test advances frames and then checks the player's state, found objects and the cached save
 * flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MiniGameScenes;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class HubTests : SceneTest
    {
        /// <summary>
        /// 200 x 1 x 200 box with its top at y = 0, wide enough for the safe's spill and the
        /// teleporter walk.
        /// </summary>
        static void Floor()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
        }

        [Fact]
        public void AWonSecretOpensTheSafeWhichSpitsCreditsAndAPowerupForThePlayer()
        {
            Floor();
            var player = PlayerRig.Build(Vector3.zero);
            var safe = BuildSecretSafe(new Vector3(4f, 0.5f, 0f), out var powerups);
            Engine.RunFrames(10);
            // The credit count is taken after ten frames, so the payout is measured against the
            // settled inventory.
            int before = player.GetComponent<vp_SimpleInventory>().GetItemStatus("Credit").Have;

            ArcadeSafeOpen.SecretWon();
            // No credits at 2 s, some by 5 s, and none left 6 s later once all are picked up.
            Engine.RunFrames(2 * 60);
            Assert.Empty(Object.FindObjectsOfType<Credits>());
            Engine.RunFrames(3 * 60);
            Assert.NotEmpty(Object.FindObjectsOfType<Credits>());
            Engine.RunFrames(6 * 60);

            Assert.Empty(Object.FindObjectsOfType<Credits>());
            // Each credit is worth 5 here; for example, 4 credits would add 20.
            Assert.Equal(before + safe.numberOfCredits * 5, player.GetComponent<vp_SimpleInventory>().GetItemStatus("Credit").Have);
            // Spawned powerups are found as rigidbodies whose name starts with "Powerup"; exactly
            // one must exist.
            var popped = Object.FindObjectsOfType<Rigidbody>().Where(r => r.name.StartsWith("Powerup")).ToList();
            Assert.Single(popped);
            // It must be a clone of one of the first three powerups the safe was built with.
            Assert.Contains(powerups.Take(3), p => popped[0].name == p.name + "(Clone)");
        }

        [Fact]
        public void WalkingIntoTheTeleporterStartsTheLevelAtItsTubeWithTheHeldGunInTheZonesLookAndSound()
        {
            Floor();
            var player = PlayerRig.Build(Vector3.zero);
            GiveHubParts(player);
            var music = BuildMusicController();
            var lighting = BuildLighting();
            var zoneThings = new[] { Go("IcarusSign"), Go("CanyonSign"), Go("CaveSign"), Go("ComplexSign") };
            foreach (var g in zoneThings) g.SetActive(false);
            // The zone enabler gets the four signs, of which only the first is expected on before
            // the walk.
            new GameObject("ZoneEnabler").AddComponent<ZoneEnabler>().ObjectToEnable = zoneThings;
            var level = new GameObject("LevelGen");
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            // The level's tube is a bare object named "3-1" at x = 40, turned 90 degrees about y.
            var tube = Go("3-1");
            tube.transform.position = new Vector3(40f, 0f, 0f);
            tube.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var teleporter = BuildTeleporter(new Vector3(0f, 1f, 3f));
            PlayerRig.Arm(player, PlayerRig.Guns[0][0]);
            Assert.True(zoneThings[0].activeSelf && !zoneThings[1].activeSelf);

            UnityEngine.Input.SetAxis("Vertical", 1f);
            // Walks forward for at most 60 frames, stopping as soon as the teleporter reports
            // teleported.
            for (int i = 0; i < 60 && !teleporter.teleported; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(5);

            Assert.True(teleporter.teleported);
            var man = player.GetComponent<StrafeMan_Controller>();
            // The player lands within a unit of the tube's x.
            Assert.InRange(player.transform.position.x, 40f, 41f);
            Assert.Equal(StrafeMan_Controller.primaryGun.Shotgun, man.PrimaryWeapon);
            Assert.True(man.OnlySTRAFEing);
            // The field of view first jumps more than 10 degrees past the setting, then settles
            // back to it within 120 frames.
            Assert.True(man.myCamera.mainCamera.fieldOfView > SettingsController.FieldOfView + 10f);
            Engine.RunFrames(120);
            Assert.Equal(SettingsController.FieldOfView, man.myCamera.mainCamera.fieldOfView, 1);
            // The camera's yaw takes the tube's 90 degrees.
            Assert.Equal(90f, man.myCamera.Angle.y, 0);
            Assert.Equal(lighting.CaveRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);
            Assert.Contains(music.AmbienceSources, a => a.isPlaying && a.clip.name == "BurbsAmbience 1");
        }

        // In the hub, the dungeon game's cartridge picked up (the game not yet won) and the player before its console.
        static StrafeMan_Controller CartridgeAtTheConsole()
        {
            // Starts from the real hub with the dungeon game marked unwon, so the cartridge and
            // console are live.
            var player = HubConsoleTests.Hub();
            STRAFESave.GetCachedSave().gungeonCompleted = false;
            player.SetPosition(GameObject.Find("GungeonCartPickup").transform.position);
            Engine.RunFrames(30);
            // Same offset from the console as the cabinet's working distance: 1.75 down and 1.2
            // back.
            player.SetPosition(GameObject.Find("GungeonConsole").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            return player;
        }

        [Fact]
        public void TheHubsConsoleTakesTheCartridgeIntoTheDungeonGameWhoseTitleStartsAndWhoseVictoryGivesThePlayerBack()
        {
            var player = CartridgeAtTheConsole();
            // The secrets count is taken first, since a win adds exactly one.
            int secrets = LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel;

            // The cartridge goes in: the gamepad in hand, the cabinet building "tt5" loaded with its own listener.
            StartTests.Press("Interact", 60);
            var title = Object.FindObjectOfType<StrafegeonTitleController>();
            // The fade image comes from the heart controller under the title's own root object.
            var fade = title.transform.root.GetComponentInChildren<GameStrafeUIHeartController>().FadeImage;
            Assert.Equal("GungeonController", player.myEventHandler.CurrentWeaponName.Get());
            // Only the title's listener is enabled, not the player's.
            Assert.False(player.MainAudioListener.enabled);
            Assert.True(title.Listener.enabled);
            Assert.Equal(GameManager.StrafegeonState.MAIN_MENU, GameManager.Instance.CurrentState);

            // Shoot held 40 frames leaves the title and fade both fully transparent, compared to 2
            // places.
            StartTests.Press("Shoot", 40);
            Assert.Equal(GameManager.StrafegeonState.GAMEPLAY, GameManager.Instance.CurrentState);
            Assert.Equal(0f, title.TitleScreen.color.a, 2);
            Assert.Equal(0f, fade.color.a, 2);

            // The run played to a win (the Brave stand-in's end of the dungeon game, as the host's `dungeon win`).
            GameManager.Instance.EndGame(true);
            // The win state and saved flag show after 5 s; 5 s more removes the building and hands
            // the player back.
            Engine.RunFrames(5 * 60);
            Assert.Equal(GameManager.StrafegeonState.GAME_OVER, GameManager.Instance.CurrentState);
            Assert.Equal(Color.white, title.VictoryImage[1].color);
            Assert.True(STRAFESave.GetCachedSave().gungeonCompleted);
            Engine.RunFrames(5 * 60);
            // `title == null` relies on Unity's overloaded equality to detect the destroyed
            // controller.
            Assert.True(title == null);
            Assert.Null(GameObject.Find("_Lights"));
            Assert.True(player.MainAudioListener.enabled);
            // The gamepad item is taken back from the player.
            Assert.Equal(0, player.myEventHandler.GetItemCount.Send("GungeonController"));
            Assert.Equal(secrets + 1, LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel);
            Assert.NotEmpty(Object.FindObjectsOfType<Credits>());
        }

        // A run played to a loss: the title's game over slams in, nothing is saved as won, and the building goes.
        [Fact]
        public void TheDungeonGamesLossShowsItsGameOverAndGivesThePlayerBackUnwon()
        {
            var player = CartridgeAtTheConsole();
            StartTests.Press("Interact", 60);
            var title = Object.FindObjectOfType<StrafegeonTitleController>();
            StartTests.Press("Shoot", 40);

            // A loss shows its game over within 60 frames; 7 s later the building is gone and
            // nothing is saved as won.
            GameManager.Instance.EndGame(false);
            Engine.RunFrames(60);
            Assert.Equal(GameManager.StrafegeonState.GAME_OVER, GameManager.Instance.CurrentState);
            Assert.Equal(Color.white, title.GameOverImage[0].color);
            Engine.RunFrames(7 * 60);
            Assert.True(title == null);
            Assert.False(STRAFESave.GetCachedSave().gungeonCompleted);
            Assert.True(player.MainAudioListener.enabled);
        }
    }
}
