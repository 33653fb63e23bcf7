using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DoorTests : SceneTest
    {
        static GameObject Player(Vector3 at)
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(at);
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            Engine.RunFrames(10);
            return player;
        }

        static void Tap(string button, int after = 30)
        {
            UnityEngine.Input.SetButton(button, true); Engine.RunFrames(1); UnityEngine.Input.SetButton(button, false); Engine.RunFrames(after);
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

            Tap("Interact");
            Assert.Equal("BarrelThrow", events.CurrentWeaponName.Get());
            Assert.False(barrel.GetComponent<Renderer>().enabled);

            Tap("Shoot", 90);
            Assert.True(enemy.GetComponent<HealthHandler>().health < 200f);
            Assert.Equal(1, STRAFESave.GetCachedSave().BarrelsBlownUp);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("BarrelThrow"));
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
    }
}
