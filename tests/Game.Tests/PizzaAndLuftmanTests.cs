/*
 * Tests for the pizza mini-game, the Luftenstein arcade run, sprite animation and the Luft barrel.
 * Each test builds only the objects it needs with the static scene helpers (Pete, deposits, oven,
 * player rig, plain named objects), drives time with Engine frames and simulated input, then
 * asserts on component state, on-screen text and Time.timeScale. Floor and Target are local
 * builders that several tests share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static MiniGameScenes;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class PizzaAndLuftmanTests : SceneTest
    {

        /// <summary>
        /// A static box collider 50 wide and deep and 1 thick, centred at y -0.5 so its top face
        /// lies at y 0, for whatever the test drops or walks onto it.
        /// </summary>
        static void Floor()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
        }

        [Fact]
        public void PeteMinesIngredientsBakesABagAndLosesPetesCheckWithFewerThanTenBags()
        {
            Floor();
            var pete = BuildPizzaMan(Vector3.zero);
            var types = new[] { PizzaItem.Types.Toppings, PizzaItem.Types.Cheese, PizzaItem.Types.Sauce, PizzaItem.Types.Crust };
            // Four deposits side by side at x -0.9, -0.3, 0.3 and 0.9, 1.6 up and 2 ahead of Pete,
            // one per ingredient type in the order of types.
            for (int i = 0; i < 4; i++) BuildDeposit(new Vector3(-0.9f + 0.6f * i, 1.6f, 2f), 3, PizzaItemPrefab(types[i]));
            BuildOven(new Vector3(0f, 1.6f, 4f));
            Engine.RunFrames(5);
            // The cutter is added and equipped through Pete's event handler; the ten frames let
            // the equip settle before the weapon name is read.
            pete.Events.AddItem.Try("PizzaCutter", 1);
            pete.Events.SetWeaponByName.Try("PizzaCutter");
            Engine.RunFrames(10);
            Assert.Equal("PizzaCutter", pete.Events.CurrentWeaponName.Get());

            // Four cutter hits break a deposit; its ingredients fly up, then home in on Pete.
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(8 * 60);
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.Empty(Object.FindObjectsOfType<PizzaInteractable>());
            Engine.RunFrames(12 * 60);
            Assert.Equal(new[] { 3f, 9f, 6f, 6f }, new[] { pete.Toppings, pete.Cheese, pete.Sauce, pete.Crust });
            // With Sauce at 6, the bar's fill is asserted as 6/50 = 0.12.
            Assert.Equal(6f / 50f, pete.SauceBar.fillAmount, 3);

            // Three of each bake one bag of rolls at the oven.
            Assert.Equal("Oven", pete.selectedButton.name);
            Press("Interact", 1);
            Press("Interact", 1);
            // Two Interact presses cost 3 of each ingredient: Toppings 3→0, Cheese 9→6, Sauce 6→3,
            // Crust 6→3; the bag itself only shows up after the bake time below.
            Assert.Equal(new[] { 0f, 6f, 3f, 3f }, new[] { pete.Toppings, pete.Cheese, pete.Sauce, pete.Crust });
            Engine.RunFrames(3 * 60);
            Assert.Equal(1f, pete.Bags);
            Assert.Equal("1", pete.BagsText.text);

            // Pete's check: fewer than ten bags loses.
            pete.Dialogue.SetText(4);
            Engine.RunFrames(60);
            // While the check's dialogue waits for Submit, time is stopped at scale 0; Submit sets
            // it back to 1.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("PETE_NOT_ENOUGH 1", pete.Dialogue.DialogueText.text);
            Press("Submit", 1);
            Assert.Equal(1f, Time.timeScale);
            Assert.Same(pete.LoseScreen, pete.GameOverScreen.sprite);
            Assert.Equal(1f, pete.GameOverScreen.color.a);
            Assert.False(LevelGenManager.WonWeltelix);
        }

        [Fact]
        public void StarvingPeteEatsHisLastBagThenStarvesToDeathAndTheGameStops()
        {
            Floor();
            var pete = BuildPizzaMan(Vector3.zero);
            Engine.RunFrames(2);
            // One bag, nearly empty hunger and 10 health: the first 150 frames show he eats the
            // bag (hunger back to about 24–25) with no health lost.
            pete.Bags = 1;
            pete.Hunger = 0.1f;
            pete.MyHealth.health = 10f;
            Engine.RunFrames(150);
            Assert.Equal(0f, pete.Bags);
            Assert.InRange(pete.Hunger, 24f, 25f);
            Assert.Equal(10f, pete.MyHealth.health);

            // Hunger emptied again with no bags left: health now falls, 10 to 3 in 150 frames and
            // to 0 in 120 more, which stops time.
            pete.Hunger = 0.1f;
            Engine.RunFrames(150);
            Assert.Equal(3f, pete.MyHealth.health);
            Engine.RunFrames(120);
            Assert.Equal(0f, pete.MyHealth.health);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("0%", pete.HealthText.text);
            Engine.RunFrames(30);
            Assert.Equal(1f, pete.GameOverScreen.color.a);
        }

        [Fact]
        public void TenBagsWinPetesCheck()
        {
            // No floor here: only the bag count and the dialogue's outcome are checked, and ten
            // bags is the count the first test's single bag fell short of.
            var pete = BuildPizzaMan(Vector3.zero);
            Engine.RunFrames(2);
            pete.Bags = 10;
            pete.Dialogue.SetText(4);
            Engine.RunFrames(60);
            Assert.Equal("PETE_ENOUGH 10", pete.Dialogue.DialogueText.text);
            Press("Submit", 1);
            Assert.Same(pete.WinScreen, pete.GameOverScreen.sprite);
            Assert.True(LevelGenManager.WonWeltelix);
        }

        [Fact]
        public void TheLuftMansHudCountsDownAndShakesOnHitsAndHisDeathLosesLuftenstein()
        {
            SceneManager.LoadScene("Level");
            SceneManager.ProcessPendingLoads();
            Floor();
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            BuildSecretSafe(new Vector3(4f, 0.5f, 0f), out _);
            Go("ArcadeCabinet").AddComponent<Arcade>();
            // The save's flag is cleared first, so the final assertion shows the loss did not set
            // it.
            STRAFESave.GetCachedSave().luftCompleted = false;
            // Registered far off at x 500, away from the player and the safe.
            RegisterLuftenstein(new Vector3(500f, 0f, 0f));
            Engine.RunFrames(10);
            Enemy_Controller.Freeze();
            player.DisablePlayerForSecret(null);
            SceneManager.LoadScene("Luftenstein", LoadSceneMode.Additive);
            Engine.RunFrames(1);
            // Single throws unless the loaded scene has exactly one root named LuftMan.
            var luftMan = SceneManager.GetSceneByName("Luftenstein").GetRootGameObjects().Single(g => g.name == "LuftMan");
            // LuftMan is inactive until the next lines, so the searches pass true to include
            // inactive children.
            var hud = luftMan.GetComponentInChildren<orthoHell>(true);
            var cam = luftMan.GetComponentInChildren<luftCamera>(true).transform;
            luftMan.SetActive(true);
            Engine.RunFrames(30);

            // The HUD leaves the LuftMan, hands him the Luger and counts down from 120.
            Assert.Null(hud.transform.parent);
            Assert.Equal("Luger", luftMan.GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponName.Get());
            // Thirty frames after activation the timer already shows 119.
            Assert.Equal("119", hud.Timer_text.Text);
            Assert.Equal("100", hud.Health_text.Text);

            // A soldier's hit: the health counter, the hurt face and the camera's shake.
            var health = HealthHandler.getHandler(luftMan);
            var rest = cam.localPosition;
            var soldier = Go("Soldier");
            health.sendDamage(soldier, health, "Soldier", 30f);
            Engine.RunFrames(3);
            // 100 minus the 30 hit leaves 70, shown padded to three digits.
            Assert.Equal("070", hud.Health_text.Text);
            Assert.Same(hud.HeroAnim.Animations[1], hud.HeroAnim.getCurrentAnim());
            Assert.Equal(1, hud.HeroAnim.getCurrentAnim().getCurrentFrameIdex());
            Assert.NotEqual(rest, cam.localPosition);

            // Dead, the exit loses: the failure sprite, then the player back with no reward.
            health.sendDamage(soldier, health, "Soldier", 70f);
            Engine.RunFrames(2);
            Assert.True(hud.EXIT.losing);
            Assert.True(GameObject.Find("LuftFailure").GetComponent<SpriteRenderer>().enabled);
            // Four seconds of frames plus five; by then the player is back and LuftMan has been
            // removed.
            Engine.RunFrames(4 * 60 + 5);
            Assert.True(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("LuftMan"));
            Assert.False(STRAFESave.GetCachedSave().luftCompleted);
            Engine.RunFrames(3 * 60);
            // Three more seconds with no Credits object: losing does not roll the credits.
            Assert.Empty(Object.FindObjectsOfType<Credits>());
        }

        // A looping sprite animation of 16 frames set to play backwards at 12 a second: a second on, it has stepped back
        // about 12 frames from the first.
        [Fact]
        public void ASpriteAnimationWithANegativeFrameRatePlaysBackwards()
        {
            var word = Go("Word");
            word.AddComponent<SpriteRenderer>();
            var anim = word.AddComponent<SpriteAnimator>();
            var frame = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            anim.Animations.Add(new SpriteAnimation { Sprites = Enumerable.Repeat(frame, 16).ToList(), FrameRate = -12, Loop = true });
            anim.playOnStart = true;
            Engine.RunFrames(60);
            // Starting at frame 0 and stepping back 12 in a 16-frame loop gives 0 − 12 + 16 = 4;
            // the range allows for one frame of timing either way.
            Assert.InRange(anim.getCurrentAnim().getCurrentFrameIdex(), 4, 5);
        }

        /// <summary>
        /// A box-collided target whose health and MaxHealth both start at the given value.
        /// </summary>
        static HealthHandler Target(string name, Vector3 at, float health)
        {
            var g = Go(name);
            g.transform.position = at;
            g.AddComponent<BoxCollider>();
            var h = g.AddComponent<HealthHandler>();
            h.health = h.MaxHealth = health;
            return h;
        }

        [Fact]
        public void AShotLuftBarrelBlowsUpOnceHurtingOnlyWhatIsInItsRadius()
        {
            // The player is built 50 units away, out of the blast's reach.
            PlayerRig.Build(new Vector3(0f, 0f, 50f));
            var barrel = Target("Barrel", Vector3.zero, 10f);
            barrel.gameObject.AddComponent<Animator>();
            barrel.gameObject.AddComponent<LuftBarrel>();
            var near = Target("Soldier", new Vector3(3f, 0f, 0f), 100f);
            var far = Target("Pilot", new Vector3(8f, 0f, 0f), 100f);
            Engine.RunFrames(2);
            // A 10-point hit matches the barrel's 10 health, setting it off.
            barrel.sendDamage(near.gameObject, barrel, "Luger", 10f);
            Engine.RunFrames(5);
            // The soldier 3 units away loses 50 in total, one blast's worth, while the pilot 8
            // units away keeps all 100.
            Assert.Equal(50f, near.health);
            Assert.Equal(100f, far.health);
        }
    }
}
