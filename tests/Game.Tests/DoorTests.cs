using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class DoorTests : SceneTest
    {
        static GameObject Player(Vector3 at, bool floor = true)
        {
            var ground = new GameObject("Floor");
            if (floor) ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(at);
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            Engine.RunFrames(10);
            return player;
        }


        // A barrel on a crate in front of the player: grabbed with Interact, it is carried in hand instead of the gun; Shoot
        // throws it, it goes off on the enemy ahead and the gun comes back.
        [Fact]
        public void AGrabbedBarrelIsCarriedThenThrownAtTheEnemyAndTheGunComesBack()
        {
            var player = Player(Vector3.zero);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddBarrelThrow(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            var crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().size = Vector3.one;
            crate.transform.position = new Vector3(0f, 0.5f, 1.5f);
            var barrel = DoorPrefabs.Barrel(new Vector3(0f, 1.7f, 1.5f));
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0f, 0f, 9f), 200f);
            enemy.SetActive(true);
            Engine.RunFrames(130);   // a barrel is not grabbed in its first 2 s

            Press("Interact");
            Assert.Equal("BarrelThrow", events.CurrentWeaponName.Get());
            Assert.False(barrel.GetComponent<Renderer>().enabled);

            Press("Shoot", 90);
            Assert.True(enemy.GetComponent<HealthHandler>().health < 200f);
            Assert.Equal(1, STRAFESave.GetCachedSave().BarrelsBlownUp);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("BarrelThrow"));
        }
    
        // A carried barrel shrugs off a hit in its first 0.3 s in hand; hit later it blows up in the player's hands, hurting
        // the player, and the gun comes back.
        [Fact]
        public void ACarriedBarrelHitAfterItsFirstMomentBlowsUpInHand()
        {
            var player = Player(Vector3.zero);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var thrower = PlayerRig.AddBarrelThrow(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            var crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().size = Vector3.one;
            crate.transform.position = new Vector3(0f, 0.5f, 1.5f);
            DoorPrefabs.Barrel(new Vector3(0f, 1.7f, 1.5f));
            Engine.RunFrames(130);
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(5);
            var held = thrower.GetComponentInChildren<BarrelRef>().UsedBarrel.GetComponent<HealthHandler>();
            held.sendDamage(player, held, "Bullet", 50f);
            Engine.RunFrames(2);
            Assert.Equal("BarrelThrow", events.CurrentWeaponName.Get());

            Engine.RunFrames(30);
            float health = HealthHandler.getHandler(player).health + events.Shield.Get();
            held.sendDamage(player, held, "Bullet", 50f);
            Engine.RunFrames(30);
            Assert.True(HealthHandler.getHandler(player).health + events.Shield.Get() < health);
            Assert.Equal(1, STRAFESave.GetCachedSave().BarrelsBlownUp);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
        }

        // The two branch doors painted blue and red: the red card opens the red door and leaves the blue one shut, lighting its
        // HUD icon; the blue card then opens the blue door.
        [Fact]
        public void AKeyCardTouchedOpensTheDoorOfItsColourOnly()
        {
            var player = Player(Vector3.zero);
            var icons = DoorPrefabs.KeyCardIcons(player);
            var blue = DoorPrefabs.KeyDoor("Blocker", new Vector3(-10f, 0f, 10f));
            var red = DoorPrefabs.KeyDoor("Blocker2", new Vector3(10f, 0f, 10f));
            blue.SetColor(0); red.SetColor(2);
            var redCard = DoorPrefabs.KeyCard(new Vector3(0f, 1f, 5f), 2);
            var blueCard = DoorPrefabs.KeyCard(new Vector3(0f, 1f, -5f), 0);
            Engine.RunFrames(5);

            StrafeMan_Controller.playerComponent.SetPosition(redCard.transform.position);
            Engine.RunFrames(120);
            Assert.True(redCard.PickedUp);
            Assert.True(red.BufferBlocker == null);
            Assert.True(red.GetComponentInChildren<ScriptedMovement>().transform.position.y > 2f);
            Assert.True(blue.BufferBlocker != null);
            Assert.Equal(0f, blue.GetComponentInChildren<ScriptedMovement>().transform.position.y);
            Assert.Equal(new[] { false, false, true }, icons.Keycards.Select(k => k.activeSelf));
            Assert.False(redCard.KeyCards[0].activeSelf);

            StrafeMan_Controller.playerComponent.SetPosition(blueCard.transform.position);
            Engine.RunFrames(120);
            Assert.True(blue.BufferBlocker == null);
            Assert.True(icons.Keycards[0].activeSelf);
        }
    
        // A hall locked down while its enemy lives: the beams stay on and the monitor counts it; killed, the beams go off and the
        // monitor shows unlocked.
        [Fact]
        public void ALaserLockdownHoldsWhileTheRoomsEnemyLivesAndOpensWhenItDies()
        {
            var hall = LevelRooms.BuildRoom("Hall");
            var player = Player(new Vector3(0f, 0f, -7f), false);
            var grid = DoorPrefabs.LaserGrid(hall, new Vector3(0f, 0f, -4f), Vector3.forward);
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0f, 0f, 4f), 100f);
            enemy.SetActive(true);
            Engine.RunFrames(30);
            Assert.True(grid.Disable[0].activeSelf);
            Assert.Equal(1, grid.EnemyCount);
            Assert.Equal("1", grid.tm.text);
            Assert.True(grid.LockedBackground.activeSelf);

            var hh = enemy.GetComponent<HealthHandler>();
            hh.sendDamage(player, hh, "Bullet", 500f);
            Engine.RunFrames(30);
            Assert.False(grid.Disable[0].activeSelf);
            Assert.Equal(0, grid.EnemyCount);
            Assert.True(grid.UnlockedBackground.activeSelf);
            Assert.False(grid.LockedBackground.activeSelf);
        }
    
        // Crossing the live grid burns the player (the shield gone and 50 health); holding Interact 7 s at its monitor overrides
        // it while the enemy lives, and it stays open once let go.
        [Fact]
        public void CrossingALiveLockdownBurnsAndHoldingItsOverrideOpensIt()
        {
            var hall = LevelRooms.BuildRoom("Hall");
            var player = Player(new Vector3(0f, 0f, -7f), false);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var grid = DoorPrefabs.LaserGrid(hall, new Vector3(0f, 0f, -4f), Vector3.forward);
            EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0f, 0f, 4f), 100f).SetActive(true);
            Engine.RunFrames(30);
            var me = StrafeMan_Controller.playerComponent;
            me.SetPosition(new Vector3(0f, 0f, -4.05f));
            Engine.RunFrames(3);
            me.SetPosition(new Vector3(0f, 0f, -2f));
            Engine.RunFrames(3);
            Assert.Equal(0f, events.Shield.Get());
            Assert.True(HealthHandler.getHandler(player).health <= 50f);

            me.SetPosition(new Vector3(2.5f, 0f, -6f));
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Interact", true);
            Engine.RunFrames(300);
            Assert.True(grid.OverrideBarScreen.activeSelf);
            Assert.True(grid.Disable[0].activeSelf);
            Engine.RunFrames(150);
            UnityEngine.Input.SetButton("Interact", false);
            Engine.RunFrames(30);
            Assert.False(grid.Disable[0].activeSelf);
            Assert.Equal(1, grid.EnemyCount);
        }
    
        // A painting shot with the shotgun tears: the canvas gives way to the torn one, below it, showing the same picture torn,
        // and counts towards the art critic's tally.
        [Fact]
        public void AShotPaintingTearsShowingItsPictureTorn()
        {
            var player = Player(Vector3.zero);
            PlayerRig.Arm(player, "StrafeShotgun");
            var painting = DoorPrefabs.Painting(new Vector3(0f, 1.75f, 4f));
            Engine.RunFrames(2);
            var shown = painting.GetComponent<Renderer>().material.mainTexture.name;

            UnityEngine.Input.SetButton("Shoot", true); Engine.RunFrames(2); UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(30);
            Assert.True(painting == null);
            var torn = Object.FindObjectsOfType<MeshRenderer>().Single(r => r.name == "TornPainting(Clone)");
            Assert.Equal(shown.Replace("Picture", "Torn"), torn.material.mainTexture.name);
            Assert.Equal(new Vector3(0f, 1.25f, 4f), torn.transform.position);
            Assert.Null(torn.transform.parent);
            Assert.Equal(1, STRAFESave.GetCachedSave().PaintingsDestroyed);
        }
    
        // A canyon teleporter part grabbed with Interact is carried in hand; held Interact at the canyon teleporter's last socket
        // installs it (saved), and with the canyon's first parts already in, the hub's shortcut shows one teleporter.
        [Fact]
        public void ACarriedTeleporterPartInstalledInItsSocketLightsTheHubsShortcut()
        {
            var player = Player(Vector3.zero);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            PlayerRig.AddTeleporterPartHands(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            var save = STRAFESave.GetCachedSave();
            save.teleporterParts[0] = save.teleporterParts[1] = true;
            var part = DoorPrefabs.TeleporterPart(new Vector3(0f, 1.75f, 1.2f), (int)TeleporterShortcutControl.PartID.Canyon);
            var socket = DoorPrefabs.TeleporterPiece(new Vector3(10f, 1.75f, 3f), TeleporterShortcutControl.PartID.Canyon, 3);
            Engine.RunFrames(130);   // a part is not grabbed in its first 2 s

            Press("Interact");
            Assert.Equal("TeleporterPartInHand", events.CurrentWeaponName.Get());
            Assert.Same(part, StrafeMan_Controller.playerComponent.tele._part);
            Assert.Equal("Ghost", socket.GetComponent<Renderer>().material.name);

            StrafeMan_Controller.playerComponent.SetPosition(new Vector3(10f, 0f, 0f));
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(120); UnityEngine.Input.SetButton("Interact", false);
            Engine.RunFrames(30);
            Assert.True(save.teleporterParts[3]);
            Assert.Equal("Fixed", socket.GetComponent<Renderer>().material.name);
            Assert.True(socket.objectsToToggle[0].activeSelf);
            Assert.True(part == null);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.True(STRAFESave.Load().teleporterParts[3]);

            var hub = new GameObject("Shortcuts");
            hub.SetActive(false);
            var shortcuts = hub.AddComponent<ShorcutEnabler>();
            var shown = new[] { "None", "One", "Two", "Three" }.Select(n => { var g = new GameObject(n); g.transform.SetParent(hub.transform); return g; }).ToArray();
            shortcuts.noTeleporters = shown[0]; shortcuts.oneTeleporter = shown[1]; shortcuts.twoTeleporters = shown[2]; shortcuts.threeTeleporters = shown[3];
            hub.SetActive(true);
            Assert.Equal(new[] { false, true, false, false }, shown.Select(g => g.activeSelf));
        }
    }
}
