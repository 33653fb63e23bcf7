/*
 * Tests the hub's mini-game machines by driving real scenes frame by frame. The machines are an
 * arcade cabinet that swaps the player for a generated set of rooms, a flying enemy inside that
 * scene, a handheld whose battery gates a mini-game and opens a safe, and a gamepad that mirrors
 * inputs onto animated hands. Level builds a bare level scene, and Hub boots the first scene and
 * presses through to the hub; HubTests also uses Hub. Each test advances the engine with RunFrames
 * and simulated input, so frame counts also serve as waits for the game's timers, then checks
 * found objects, the cached save and the audio listener.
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

    public class HubConsoleTests : SceneTest
    {
        /// <summary>
        /// Builds a minimal level: the "Level" scene, a floor, a player rig at the origin and a
        /// level generator that is registered but never woken.
        /// </summary>
        internal static StrafeMan_Controller Level()
        {
            SceneManager.LoadScene("Level");
            // Processes the load at once, so the objects built below are made after the scene
            // change.
            SceneManager.ProcessPendingLoads();
            var floor = Go("Floor");
            // A 50 x 1 x 50 box lowered by half its height puts the floor's top at y = 0, where
            // the rig is built.
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            var level = Go("LevelGen");
            // The generator's object is inactive before LevelGenManager is added, so Unity runs
            // none of the manager's Awake or Start; the test only needs the static
            // TheLevelGenManager reference set.
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            return player;
        }


        // A run from the start, standing in the hub.
        internal static StrafeMan_Controller Hub()
        {
            // Boots the first scene, lets it run 400 frames, then sends Submit with a count of 400
            // to get past the start into the hub.
            FirstScene.Load();
            Engine.RunFrames(400);
            Press("Submit", 400);
            return StrafeMan_Controller.playerComponent;
        }

        [Fact]
        public void TheHubsArcadeCabinetPlaysTheIntroOverLuftensteinsRoomsAndItsExitGivesThePlayerBack()
        {
            var player = Hub();
            // Clears the saved flag so the cabinet is still playable whatever earlier tests saved.
            STRAFESave.GetCachedSave().luftCompleted = false;
            player.SetPosition(GameObject.Find("ArcadeCabinet").transform.position - new Vector3(0f, 1.75f, 1.5f));   // the middle in the button's 1.5 m,
            Engine.RunFrames(10);                                                                                    // the face out of the Arcade's reach
            // At 1.5 m back a single Interact frame must change nothing, as the next two checks
            // confirm.
            Press("Interact", 1);
            Engine.RunFrames(60);
            Assert.Null(GameObject.Find("luftIntro(Clone)"));   // no intro left waiting for a scene that was never loaded,
            Assert.Null(Object.FindObjectOfType<SceneNodeManager>());   // nor the scene loaded, the button spent, with no intro
            // Moved 1.2 m back, the same offset that works for the dungeon console in HubTests.
            player.SetPosition(GameObject.Find("ArcadeCabinet").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);

            Press("Interact", 1);
            // The rooms are looked up straight after the one-frame press, so the cabinet has to
            // build them on that press.
            var nodes = Object.FindObjectOfType<SceneNodeManager>();
            // Two halls chained between the start and end rooms; the templates and the pool's spare copies are gone.
            Assert.Equal(new[] { "LuftStart", "LuftHall(Clone)", "LuftHall(Clone)", "LuftEnd" }, nodes.nodes.Select(n => n.name.Split(' ')[0]));
            // Four LevelNode objects in the whole scene matches the four chained nodes, so no
            // template or spare copy survives.
            Assert.Equal(4, Object.FindObjectsOfType<LevelNode>().Length);
            // 3 * 8 + 2 = 26, compared to one decimal place.
            Assert.Equal(3 * 8f + 2f, GameObject.Find("LuftExit").transform.position.z, 1);
            // Assert.False on a GameObject uses Unity's bool conversion, so an object that is not
            // found reads as false.
            Assert.False(GameObject.Find("LuftMan"));

            Engine.RunFrames(60);
            Assert.NotNull(GameObject.Find("luftIntro(Clone)"));
            // While the intro plays, the player object is switched off and the listener volume is
            // 0.
            Assert.False(player.gameObject.activeSelf);
            Assert.Equal(0f, AudioListener.volume);
            // 12 * 60 = 720 more frames, after which the intro is gone, LuftMan is the static
            // instance and volume is back at 1.
            Engine.RunFrames(12 * 60);
            Assert.Same(LuftMan.TheLuftMan, GameObject.Find("LuftMan"));
            Assert.Equal(1f, AudioListener.volume);
            Assert.Null(GameObject.Find("luftIntro(Clone)"));

            // Interact facing the exit in the end room wins: the player is back and the cabinet spent.
            LuftMan.TheLuftMan.GetComponent<vp_FPController>().SetPosition(GameObject.Find("LuftExit").transform.position - new Vector3(0f, 1.6f, 1.2f));
            Engine.RunFrames(10);
            // Interact is held for 4 * 60 + 5 = 245 frames before the player is checked again.
            Press("Interact", 4 * 60 + 5);
            Assert.True(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("LuftMan"));
            Assert.Null(Object.FindObjectOfType<Arcade>());
            Assert.True(STRAFESave.GetCachedSave().luftCompleted);
            Assert.Same(LevelGenManager.TheLevelGenManager.GetComponent<AstarPath>(), AstarPath.active);   // which the next level's build resets
        }

        [Fact]
        public void ALuftPilotShootsBurstsAtTheLuftManCountsOnTheExitDoorAndDiesToAPointBlankHit()
        {
            // A bare level is built and the rooms are placed at x = 500.
            var player = Level();
            var at = new Vector3(500f, 0f, 0f);
            RegisterLuftenstein(at);
            Engine.RunFrames(2);
            // Other enemies are frozen so only the pilot acts on the LuftMan.
            Enemy_Controller.Freeze();
            player.DisablePlayerForSecret(null);
            SceneManager.LoadScene("Luftenstein", LoadSceneMode.Additive);
            Engine.RunFrames(1);
            // Single also checks that the additive scene has exactly one root named LuftMan.
            var luftMan = SceneManager.GetSceneByName("Luftenstein").GetRootGameObjects().Single(g => g.name == "LuftMan");
            luftMan.SetActive(true);
            EnemyPrefabs.JoinPlayer(player.gameObject);
            var door = LuftensteinRooms.ExitDoor(at + new Vector3(0f, 1f, -6f));
            var pilot = LuftensteinRooms.Pilot(at + new Vector3(0f, 0f, 6f));
            // Turned 180 degrees about y, the pilot at +6 z looks along -z, back toward at and the
            // door.
            pilot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Engine.RunFrames(5);
            // The pilot is woken only after five frames, once the LuftMan has joined the player
            // and the door exists.
            pilot.gameObject.SetActive(true);
            Engine.RunFrames(2);
            // Nine sprites on the door before any kill; one more after the kill at the end.
            Assert.Equal(9, door.GetComponentsInChildren<SpriteRenderer>().Length);

            var man = HealthHandler.getHandler(luftMan);
            // Facing him, it stands and fires a burst of four shots of 5 each (some may miss) over its shoot frames.
            Engine.RunFrames(60);
            Assert.True(man.health < 100f);
            // Health stays a multiple of 5 because each shot deals 5, whether one lands or four.
            Assert.Equal(0f, man.health % 5f);

            // Shot from afar he is only hurt; at point blank the LuftMan's shot kills him outright.
            var hh = pilot.GetComponent<HealthHandler>();
            hh.sendDamage(luftMan, hh, "LuftMan", 10f);
            Engine.RunFrames(2);
            // A hit of 10 from afar leaves 20. The same 10 at 2 units then kills the pilot even
            // though 20 > 10.
            Assert.Equal(20f, hh.health);
            pilot.transform.position = luftMan.transform.position + new Vector3(0f, 0f, 2f);
            hh.sendDamage(luftMan, hh, "LuftMan", 10f);
            Engine.RunFrames(2);
            var anim = pilot.GetComponentInChildren<SpriteAnimator>();
            Assert.Same(anim.getAnimationWithName("Die"), anim.getCurrentAnim());
            // On death the controller component is removed and a LuftAmmo clone is dropped.
            Assert.Null(pilot.GetComponent<LuftPilot_Controller>());
            Assert.NotNull(GameObject.Find("LuftAmmo(Clone)"));
            Assert.Equal(10, door.GetComponentsInChildren<SpriteRenderer>().Length);
        }

        [Fact]
        public void PickingUpTheHubsGameboyWithABatteryRunsTheMineWhoseScoreMarksItDoneAndWhoseSpentBatteryOpensTheSafe()
        {
            var player = Hub();
            // Clears the saved flag so the mini-game's score can be seen to set it again.
            STRAFESave.GetCachedSave().trappyCompleted = false;
            player.SetPosition(GameObject.Find("GameboyBatteryPickup").transform.position);
            Engine.RunFrames(30);
            // The battery is collected first, so taking up the handheld spends it; the check that
            // follows shows a count of 0.
            player.SetPosition(GameObject.Find("GameboyPickup").transform.position);
            Engine.RunFrames(30);

            Assert.Null(GameObject.Find("GameboyPickup"));
            Assert.Equal(0, player.myEventHandler.GetItemCount.Send("GameboyBattery"));
            Assert.Equal("Gameboy", player.myEventHandler.CurrentWeaponName.Get());
            var gameboy = Object.FindObjectOfType<GameboyController>();
            Engine.RunFrames(6 * 60);
            Assert.True(gameboy.gameScreen.activeSelf);
            Assert.False(player.myInput.enabled);
            // Up to 900 frames, waiting for the mini-game's controller. i % 20 == 0 holds TM_Jump
            // only on frames 0, 20, 40 and so on, giving separate presses rather than one long
            // hold.
            for (int i = 0; i < 900 && RenlaDex.TrappyMine.GameController.Instance == null; i++)
            {
                UnityEngine.Input.SetButton("TM_Jump", i % 20 == 0);
                Engine.RunFrames(1);
            }
            UnityEngine.Input.SetButton("TM_Jump", false);
            // The score constant is added directly, and it alone is enough to mark the mini-game
            // done.
            RenlaDex.TrappyMine.GameController.AddScore(StrafeMan_Controller.TRAPPYMINESCORE);
            Assert.True(STRAFESave.GetCachedSave().trappyCompleted);

            // The battery runs out: the player gets his hands back, then the dud drops and the safe opens.
            Engine.RunFrames(60 * 60);
            Assert.True(player.myInput.enabled);
            Assert.NotNull(GameObject.Find("DudGameboy(Clone)"));
            Assert.Equal(0, player.myEventHandler.GetItemCount.Send("Gameboy"));
            Engine.RunFrames(12 * 60);
            Assert.NotEmpty(Object.FindObjectsOfType<Credits>());
        }

        [Fact]
        public void TheStrafegeonGamepadMirrorsTheButtonsOnItsHandsAndClearsNearbyEnemiesWhenTakenUpAgain()
        {
            var player = Level();
            // The pad hangs under the player's camera, with animator hands and plain-transform
            // fake hands wired by hand.
            var pad = Go("Gamepad", player.myCamera.transform).AddComponent<GungeonGamepad>();
            pad.leftHand = Go("LeftHand", pad.transform).AddComponent<Animator>();
            pad.rightHand = Go("RightHand", pad.transform).AddComponent<Animator>();
            pad.fakeLeftHand = Go("FakeLeft", pad.transform).transform;
            pad.fakeRightHand = Go("FakeRight", pad.transform).transform;
            // Enemies at 10 and 40 units sit on either side of the 30-unit clearing radius.
            var near = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(10f, 0f, 0f));
            var far = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(40f, 0f, 0f));
            near.SetActive(true);
            far.SetActive(true);
            Engine.RunFrames(2);

            UnityEngine.Input.SetButton("Left", true);
            UnityEngine.Input.SetButton("Shoot", true);
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(1);
            Assert.True(pad.leftHand.GetBool("Left"));
            Assert.True(pad.rightHand.GetBool("ButtonDown"));
            Assert.False(pad.rightHand.GetBool("ButtonRight"));
            // The fake left hand is flattened to 0.001 on x while buttons are held, compared to 4
            // places.
            Assert.Equal(0.001f, pad.fakeLeftHand.localScale.x, 4);
            UnityEngine.Input.SetButton("Left", false);
            Engine.RunFrames(1);
            Assert.False(pad.leftHand.GetBool("Left"));

            // The first enable only arms it; taking it up again clears the enemies within 30 units.
            Assert.True(near != null);
            // Switching the pad off and on gives it the second enable, which does the clearing.
            pad.gameObject.SetActive(false);
            pad.gameObject.SetActive(true);
            Engine.RunFrames(1);
            Assert.True(near == null);
            Assert.True(far != null);
        }
    }
}
