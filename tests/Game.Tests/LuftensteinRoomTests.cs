using System.Linq;
using UnityEngine;
using Xunit;
using static MiniGameScenes;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class LuftensteinRoomTests : SceneTest
    {
        // From the hub, the Luftenstein cabinet's game started (not yet won) and played 14 s in.
        static StrafeMan_Controller PlayLuftenstein()
        {
            var player = HubConsoleTests.Hub();
            STRAFESave.GetCachedSave().luftCompleted = false;
            player.SetPosition(GameObject.Find("ArcadeCabinet").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Press("Interact", 14 * 60);
            return player;
        }

        [Fact]
        public void LuftensteinsSpawnManagerFillsTheRoomsAsTheLuftManWakesAndItsSoldiersShootHimToTheLoss()
        {
            var player = PlayLuftenstein();

            // The manager placed the soldiers, pilots, barrels (at its barrel height), ammo and the machine gun on the
            // rooms' markers, then took the markers and itself away; the HUD counts the pilots.
            Assert.Same(LuftMan.TheLuftMan, GameObject.Find("LuftMan"));
            Assert.NotEmpty(Object.FindObjectsOfType<LuftSoldier_Controller>());   // on the hall's two soldier markers (one may be down already)
            Assert.Equal(LuftExitDoorController.currentSolCount, Object.FindObjectsOfType<LuftPilot_Controller>().Length);
            Assert.All(Object.FindObjectsOfType<LuftBarrel>(), b => Assert.Equal(1000.775f, b.transform.position.y, 3));
            Assert.NotEmpty(Object.FindObjectsOfType<LuftCurrentAmmoPickUp>());
            Assert.Single(Object.FindObjectsOfType<Luft_MachineGun_Pickup>());
            Assert.DoesNotContain(Object.FindObjectsOfType<GameObject>(), g => g.name.StartsWith("pSpawn"));
            Assert.Null(Object.FindObjectOfType<LuftSpawnManager>());
            var hud = Object.FindObjectOfType<orthoHell>();
            Assert.Equal(LuftExitDoorController.currentSolCount.ToString("00"), hud.SoldierCount_text.Text);

            // Put among the soldiers he is shot down: dead, the exit loses and the player is back with no reward.
            var soldier = Object.FindObjectOfType<LuftSoldier_Controller>();
            LuftMan.TheLuftMan.GetComponent<vp_FPController>().SetPosition(soldier.transform.position);
            for (int i = 0; i < 60 && !hud.EXIT.losing; i++) Engine.RunFrames(30);
            Assert.True(hud.EXIT.losing);
            Assert.Equal("000", hud.Health_text.Text);
            Engine.RunFrames(4 * 60 + 5);
            Assert.True(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("LuftMan"));
            Assert.False(STRAFESave.GetCachedSave().luftCompleted);
        }

        [Fact]
        public void LuftensteinsRoomWallsStopASoldiersShotsAtTheLuftManInTheRoomBehind()
        {
            var player = PlayLuftenstein();
            // A soldier's shots at the LuftMan a room back, behind the end wall beside its doorway: the wall takes them.
            var soldier = Object.FindObjectOfType<LuftSoldier_Controller>();
            var at = soldier.transform.position;
            LuftMan.TheLuftMan.GetComponent<vp_FPController>().SetPosition(new Vector3(at.x, HubGames.LuftAt.y, at.z - 6f));
            Engine.RunFrames(1);
            for (int i = 0; i < 20; i++) soldier.shootThePlayer();
            Assert.Equal(100f, HealthHandler.getHandler(LuftMan.TheLuftMan.gameObject).health);
        }
    }
}
