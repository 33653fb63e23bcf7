/*
 * Two groups of tests. The first starts a seeded TrappyMine run from its menu, breaks the treasure
 * room's chests and walks up their loot until the run ends won. The second loads the Level scene,
 * builds a player and an arcade, freezes enemies and loads Luftenstein additively with LuftMan
 * active; its tests check barrel damage on a soldier and two pickups. Private game state is read
 * with Get by field name.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using RenlaDex.TrappyMine;
using UnityEngine;
using Xunit;
using static MiniGameScenes;
using TMGame = RenlaDex.TrappyMine.GameController;

namespace Game.Tests
{
    using Input = UnityEngine.Input;
    using Object = UnityEngine.Object;

    public class TrappyMineAndLuftLootTests : SceneTest
    {
        /// <summary>
        /// Seeds Unity's Random so the mine's draws repeat, waits up to 600 frames for its MainMenu
        /// and 300 more, taps TM_Jump for one frame to leave the menu, then waits up to 300 frames
        /// for the GameController instance.
        /// </summary>
        static RenlaDex.TrappyMine.TrappyMine StartMine(int seed)
        {
            Random.InitState(seed);
            var tm = BuildTrappyMine();
            tm.gameObject.SetActive(true);
            for (int i = 0; i < 600 && Object.FindObjectOfType<MainMenu>() == null; i++) Engine.RunFrames(1);
            Engine.RunFrames(300);
            Input.SetButton("TM_Jump", true); Engine.RunFrames(1); Input.SetButton("TM_Jump", false);
            for (int i = 0; i < 300 && TMGame.Instance == null; i++) Engine.RunFrames(1);
            Engine.RunFrames(5);
            return tm;
        }

        [Fact]
        public void BreakingEveryEndChestAndTakingTheirLootAtTheBottomWinsTheMine()
        {
            var tm = StartMine(3);
            var game = TMGame.Instance;
            var map = Get<Map>(game, "map");
            var player = Object.FindObjectOfType<Player>();
            // As a scene setup would: the treasure room opened and the player dropped into it, beside the chests.
            map.HandleDisabledTile(0, 9);
            player.transform.localPosition = new Vector3(0.5f, 9f - map.Height, 0f);
            Engine.RunFrames(30);
            var chests = Object.FindObjectsOfType<EndGameChest>();
            // Seed 3's treasure room holds 12 chests.
            Assert.Equal(12, chests.Length);
            Assert.True(Get<bool>(game, "treasureFound"));

            // Lowest chest first; each is checked again before its hit, as the 20 frames after
            // every break may remove others.
            foreach (var c in chests.OrderBy(c => c.transform.position.y)) if (c != null && c.gameObject.activeInHierarchy) { c.GetComponent<Tile>().Damage(5, DamageType.Pickaxe); Engine.RunFrames(20); }
            Engine.RunFrames(200);
            Assert.Equal(0, Get<int>(game, "currentChestCount"));
            Assert.NotEmpty(Object.FindObjectsOfType<Loot>());
            Assert.False(game.IsGameOver);

            // Walking the room's floor picks the diamonds up; with the box empty the run ends won, the seconds left as bonus.
            int score = Get<int>(game, "score"), secondsLeft = Get<int>(game, "currentTimeInt");
            // Holding the axis right for 360 frames walks the player along the floor.
            Input.SetAxis("TM_Horizontal", 1);
            Engine.RunFrames(360);
            Input.SetAxis("TM_Horizontal", 0);
            Assert.Empty(Object.FindObjectsOfType<Loot>());
            Assert.True(game.IsGameOver);
            // One second's bonus is allowed to tick off during the walk: with score 1000 and 30
            // seconds left, at least 1,450,000 plus 1000.
            Assert.True(tm.CurrentScore >= score + secondsLeft * 50000 - 50000);
            Engine.RunFrames(180);
            var over = Object.FindObjectOfType<GameOver>();
            Assert.Equal(GameOverType.Win, Get<GameOverType>(over, "gameOverType"));
            Assert.Same(Get<Sprite>(over, "winTextSprite"), Get<SpriteRenderer>(over, "gameOverTypeRenderer").sprite);
        }

        /// <summary>
        /// Returns LuftMan, the one root object of that name in the Luftenstein scene.
        /// </summary>
        static GameObject EnterLuftenstein()
        {
            SceneManager.LoadScene("Level");
            // The load is processed first, so the floor, player and arcade built next are made
            // after it.
            SceneManager.ProcessPendingLoads();
            var floor = Go("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            Go("ArcadeCabinet").AddComponent<Arcade>();
            // Luftenstein is placed at x 500, away from the floor at the origin.
            RegisterLuftenstein(new Vector3(500f, 0f, 0f));
            Engine.RunFrames(10);
            Enemy_Controller.Freeze();
            // The player is frozen and set aside before Luftenstein loads, leaving LuftMan as the
            // one moved.
            player.DisablePlayerForSecret(null);
            SceneManager.LoadScene("Luftenstein", LoadSceneMode.Additive);
            Engine.RunFrames(1);
            var luftMan = SceneManager.GetSceneByName("Luftenstein").GetRootGameObjects().Single(g => g.name == "LuftMan");
            luftMan.SetActive(true);
            Engine.RunFrames(30);
            return luftMan;
        }

        [Fact]
        public void ABarrelKillsTheSoldierWithItsOwnDeathLeavingHisCorpseAndAnAmmoBox()
        {
            var luftMan = EnterLuftenstein();
            EnemyPrefabs.JoinPlayer(StrafeMan_Controller.playerComponent.gameObject);
            EnemyPrefabs.Loot();
            var soldier = LuftSoldier(luftMan.transform.position + new Vector3(4f, 0f, 4f));
            soldier.gameObject.SetActive(true);
            Engine.RunFrames(5);
            var health = soldier.GetComponent<HealthHandler>();
            var anim = soldier.GetComponentInChildren<SpriteAnimator>();
            var barrel = Go("Barrel");
            // 10 barrel damage leaves 20 health and shows the hurt sprite.
            health.sendDamage(barrel, health, "LuftBarrel", 10f);
            Engine.RunFrames(2);
            Assert.Equal(20f, health.health);
            Assert.Same(soldier.hurtSprite, anim.myRenderer.sprite);
            // 25 exceeds the 20 left: the soldier dies by barrel, its controller removed while the
            // renderer stays as the corpse, and an ammo box is dropped.
            health.sendDamage(barrel, health, "LuftBarrel", 25f);
            Engine.RunFrames(2);
            Assert.Same(anim.getAnimationWithName("BarrelDeath"), anim.getCurrentAnim());
            Assert.Null(soldier.GetComponent<LuftSoldier_Controller>());
            Assert.NotNull(anim.myRenderer);
            Assert.NotNull(GameObject.Find("LuftAmmo(Clone)"));
        }

        [Fact]
        public void TheLuftMansAmmoPickupAddsFiveRoundsOnceAndTheMachineGunPickupSwapsHisGun()
        {
            var luftMan = EnterLuftenstein();
            var events = luftMan.GetComponent<vp_FPPlayerEventHandler>();
            int rounds = events.CurrentWeaponAmmoCount.Get();

            // First placed 3 units away, where the pickup does nothing; then moved to 1 unit.
            var box = Go("AmmoBox");
            box.transform.position = luftMan.transform.position + new Vector3(3f, 0f, 0f);
            var pickup = Go("Pickup", box.transform);
            pickup.AddComponent<SphereCollider>();
            pickup.AddComponent<LuftCurrentAmmoPickUp>().ammo = pickup.AddComponent<AudioSource>();
            Engine.RunFrames(5);
            Assert.Equal(rounds, events.CurrentWeaponAmmoCount.Get());
            box.transform.position = luftMan.transform.position + new Vector3(1f, 0f, 0f);
            Engine.RunFrames(5);
            Assert.Equal(rounds + 5, events.CurrentWeaponAmmoCount.Get());
            // Two more seconds with the box near add nothing: it is taken once.
            Engine.RunFrames(2 * 60);
            Assert.Equal(rounds + 5, events.CurrentWeaponAmmoCount.Get());
            // Unity's == also treats a destroyed object as null.
            Assert.True(box == null);

            // The machine gun lying on his path swaps the Luger for it when he walks into it.
            var gun = Go("MachineGunPickup");
            // One unit above LuftMan, in his way.
            gun.transform.position = luftMan.transform.position + Vector3.up;
            gun.AddComponent<SphereCollider>();
            gun.AddComponent<AudioSource>();
            gun.AddComponent<Luft_MachineGun_Pickup>();
            Engine.RunFrames(60);
            Assert.Equal("MachineGun", events.CurrentWeaponName.Get());
            Assert.True(gun == null);
        }
    }
}
