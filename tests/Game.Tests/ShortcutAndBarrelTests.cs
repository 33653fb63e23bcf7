using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ShortcutAndBarrelTests : SceneTest
    {
        // The game scene with a run started on the given seed (the game draws one from the clock when none is set): level 1
        // built and the player in its start room.
        static StrafeMan_Controller StartRun(string seed)
        {
            FirstScene.Register();
            var game = SceneManager.SceneBuilders[FirstScene.Game];
            SceneManager.SceneBuilders[FirstScene.Game] = () => { game(); Object.FindObjectOfType<LevelGenManager>().Seed = seed; };
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoads();
            Engine.RunFrames(400);
            Press("Submit", 30);
            var level = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && level.isGenerating; i++) Engine.RunFrames(1);   // steps run for a slice of real time a frame
            Engine.RunFrames(30);
            var me = StrafeMan_Controller.playerComponent;
            MiniGameScenes.GiveHubParts(me.gameObject);
            return me;
        }

        // Walking onto the shortcut pad to the canyon: the player is held and the view widens while level 1 is unloaded and the
        // canyon's first level (4) is built; once built the player is let go and, after the level's entry zoom, the view is back.
        [Fact]
        public void WalkingOntoAShortcutPadBuildsTheCanyonsFirstLevelAndGivesTheViewBack()
        {
            var me = StartRun("5");
            var level = LevelGenManager.TheLevelGenManager;
            var cam = me.myCamera.mainCamera;
            ShortcutPadsAndFuseBarrels.ShortcutPad(me.transform.position + new Vector3(0f, 1f, 3f), 4);
            Engine.RunFrames(2);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            for (int i = 0; i < 120 && LevelGenManager.CurrentLevel != 4; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            float widest = 0f;
            bool held = false;
            for (int i = 0; i < 3000 && (level.isGenerating || level.isUnloading || !me.allowMovement); i++)
            {
                Engine.RunFrames(1);
                widest = Mathf.Max(widest, cam.fieldOfView);
                held |= !me.allowMovement;
            }
            Assert.True(held);
            Assert.True(widest > SettingsController.FieldOfView + 20f);
            Assert.Equal(4, LevelGenManager.CurrentLevel);
            Assert.Equal(level.GetTotalSteps, level.GetCurrentStep);
            Assert.False(me.warpEffect.enabled);
            Engine.RunFrames(120);
            Assert.Equal(SettingsController.FieldOfView, cam.fieldOfView, 1);
        }

        // The player on a floor, the level generator standing by inactive, the installing notice in place.
        internal static GameObject PlayerInLevel()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var gen = new GameObject("LevelGen");
            gen.SetActive(false);
            LevelGenManager.TheLevelGenManager = gen.AddComponent<LevelGenManager>();
            var player = PlayerRig.Build(Vector3.zero);
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            return player;
        }

        // The player on a floor in a level (the shield's rules read the level generator), armed with the shotgun and holding a
        // grabbable barrel that stood on a crate ahead.
        static (GameObject player, BarrelThrow thrower) CarryBarrel(float fuse = 0f)
        {
            var player = PlayerInLevel();
            var thrower = PlayerRig.AddBarrelThrow(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            var crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().size = Vector3.one;
            crate.transform.position = new Vector3(0f, 0.5f, 1.5f);
            if (fuse > 0f) ShortcutPadsAndFuseBarrels.FuseBarrel(new Vector3(0f, 1.7f, 1.5f), fuse, thrower); else DoorPrefabs.Barrel(new Vector3(0f, 1.7f, 1.5f));
            Engine.RunFrames(140);
            Press("Interact", 30);
            Assert.Equal("BarrelThrow", player.GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponName.Get());
            return (player, thrower);
        }

        // Secondary while carrying sets the barrel down: a whole barrel stands 1.5 m ahead, the carried one is gone and the gun
        // is back.
        [Fact]
        public void SecondaryWhileCarryingSetsTheBarrelDownAhead()
        {
            var (player, _) = CarryBarrel();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            Press("Secondary", 30);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("BarrelThrow"));
            var set = Object.FindObjectsOfType<BarrelNewGrab>().Single(b => b.GetComponent<Renderer>().enabled);
            Assert.InRange(set.transform.position.z, 1f, 2f);
            Assert.Equal(0, STRAFESave.GetCachedSave().BarrelsBlownUp);
        }

        // Blown up in hand, a barrel's 75 reaches the player through the shield's rules: capped at 40 for barrels, scaled by
        // 0.375 and 0.75 for an explosion, 2 shield a step - 24 shield, no health.
        [Fact]
        public void ABarrelBlownUpInHandCostsTheShieldByItsBarrelCap()
        {
            var (player, thrower) = CarryBarrel();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var held = thrower.GetComponentInChildren<BarrelRef>().UsedBarrel.GetComponent<HealthHandler>();
            held.sendDamage(player, held, "Bullet", 50f);
            Engine.RunFrames(30);
            Assert.Equal(100f, HealthHandler.getHandler(player).health);
            Assert.Equal(76f, events.Shield.Get());
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
        }

        // A meat chunk flung straight down at a blood-mapped floor flies as a body under gravity; landing with no speed left to
        // slide, it leaves a splat on the floor's blood map where it hit and comes to rest (body no longer simulated, chunk off).
        [Fact]
        public void AMeatChunkFlungAtTheFloorSplatsItsBloodMapAndComesToRest()
        {
            var map = ComplexMerchantAndBloodMapTests.BloodFloor();

            var go = new GameObject("MeatChunk") { layer = (int)Strafe.Layers.Gibs };   // gibs are left out of the blood map's rays
            go.SetActive(false);
            go.transform.position = new Vector3(2.5f, 1.5f, -2.5f);
            go.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            go.AddComponent<Rigidbody>();
            var point = new GameObject("Stick");
            point.transform.SetParent(go.transform, false);
            point.transform.localPosition = new Vector3(0f, 0f, 0.15f);
            var chunk = go.AddComponent<MeatChunk>();
            FirstScene.Set(chunk, "StickyPoints", new[] { point.transform });
            chunk.Velocity = 5f;
            go.SetActive(true);
            Engine.RunFrames(2);
            Assert.False(go.GetComponent<Rigidbody>().isKinematic);

            Engine.RunFrames(60);
            Assert.Equal(BloodMapPixel.Blood, map.GetPixel(new Vector2(0.75f, 0.25f)));
            Assert.True(go.GetComponent<Rigidbody>().isKinematic);
            Assert.False(chunk.enabled);
        }

        // A fuse barrel's fuse burns on in the player's hands: run out there, it blows up in hand, taking all the shield and 50
        // health outright, and the gun comes back.
        [Fact]
        public void AFuseBarrelWhoseFuseRunsOutInHandStripsTheShieldAndHalfTheHealth()
        {
            var (player, thrower) = CarryBarrel(5f);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var held = thrower.GetComponentInChildren<BarrelRef>().UsedBarrel;
            Assert.Same(thrower.GetComponentInChildren<BarrelRef>().FuseBarrel, held);
            Assert.InRange(held.GetComponent<HealthHandler>().health, 1f, 4.6f);
            Assert.Equal(100f, events.Shield.Get());
            Engine.RunFrames(300);
            Assert.Equal(0f, events.Shield.Get());
            Assert.Equal(50f, HealthHandler.getHandler(player).health);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
        }
    }
}
