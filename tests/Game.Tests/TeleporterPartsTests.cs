/*
 * Builds a short-game level by hand, without loading a scene: a floor, a player armed with the
 * shotgun and given part-carrying hands, and a LevelGenManager on short-game level 2 with
 * teleporter parts 0 to 2 saved. A wooden crate is then shot open, the part it throws is grabbed
 * with Interact, and Interact is held at socket 3 until the save shows that part.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class TeleporterPartsTests : SceneTest
    {
        // The short game's second level, with the first teleporter's second piece saved: the level's wooden crate, shot
        // open, throws that teleporter's battery; grabbed with Interact and held at the teleporter's last socket, it is
        // installed and saved.
        [Fact]
        public void TheSecondLevelsCrateBatteryIsInstalledInTheTeleportersLastSocket()
        {
            var ground = new GameObject("Floor");
            ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero);
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            PlayerRig.AddTeleporterPartHands(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            // A fixed seed for the level's random draws, so what the crate throws is the same on
            // every run.
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(2);
            LevelGenManager.CurrentLevel = 2;
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.ShortGame);
            var save = STRAFESave.GetCachedSave();
            // With parts 0 to 2 saved, index 3 is left, the one the socket below and the final
            // assertion use.
            save.teleporterParts[0] = save.teleporterParts[1] = save.teleporterParts[2] = true;
            var crate = LevelEconomy.Loot(PropPrefabs.WoodenCrate(new Vector3(0f, 0f, 4f), PropPrefabs.ScrapPrefab()));
            crate.PlacedByGeneration(null);
            Engine.RunFrames(2);
            var hh = crate.GetComponent<HealthHandler>();
            // 50 Bullet damage from the player, as a shot would deal.
            hh.sendDamage(player, hh, "Bullet", 50f);
            Engine.RunFrames(130);   // a part is not grabbed in its first 2 s

            // Single: the crate must have thrown exactly one part.
            var part = Object.FindObjectsOfType<TeleporterPartGrab>().Single();
            LevelEconomy.StandAtShop(part.gameObject);
            Engine.RunFrames(10);
            Press("Interact");
            Assert.Equal("TeleporterPartInHand", player.GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponName.Get());

            // Socket 3 stands at z 3, ahead of where the player is set next at (10, 0, 0), and
            // 1.75 up.
            var socket = DoorPrefabs.TeleporterPiece(new Vector3(10f, 1.75f, 3f), TeleporterShortcutControl.PartID.Canyon, 3);
            StrafeMan_Controller.playerComponent.SetPosition(new Vector3(10f, 0f, 0f));
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(Vector2.zero);   // looking ahead at the socket
            Engine.RunFrames(30);
            // Held for 120 frames rather than tapped as Press does.
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(120); UnityEngine.Input.SetButton("Interact", false);
            Engine.RunFrames(30);
            // Load, not the cached save used above, so the part must have been written out.
            Assert.True(STRAFESave.Load().teleporterParts[3]);
        }
    }
}
