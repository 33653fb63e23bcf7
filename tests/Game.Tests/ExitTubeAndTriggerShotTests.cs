using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ExitTubeAndTriggerShotTests : SceneTest
    {
        internal static LevelGenManager Level(string seed, out StrafeMan_Controller player, int level = 1)
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();   // away from the rooms laid out
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            DoorPrefabs.KeyCardIcons(player.gameObject);
            FirstScene.BuildMusic();
            var manager = LevelRooms.BuildGenerator(seed, level);
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            manager.GenerateLevel();
            RunUntil(() => manager.GetCurrentStep == manager.GetTotalSteps);
            return manager;
        }

        internal static void RunUntil(System.Func<bool> done, int frames = 3000, System.Func<string> state = null)
        {
            for (int i = 0; i < frames && !done(); i++) Engine.RunFrames(1);
            Assert.True(done(), state?.Invoke());
        }

        // Icarus's end room holds the exit tube: walking in stops the level's time and locks its stat screen; stepping into
        // the pod takes the player up while the next level is built, and the pod lands him at that level's start tube.
        [Fact]
        public void ExitTubeLocksTheStatsAndCarriesThePlayerIntoTheNextLevel()
        {
            var manager = ZoneLevelTests.ZoneLevel(1, out var player, "4242");
            var tube = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>();
            manager.StartLevelTimer();
            Engine.RunFrames(30);
            // From behind, the glass keeps the player out: the tube is entered only across the room trigger.
            var ahead = (tube.enterTubeTrigger.transform.position - tube.enterRoomTrigger.transform.position).normalized;
            player.SetPosition(tube.enterTubeTrigger.transform.position + ahead * 1.5f);
            Engine.RunFrames(2);
            for (int i = 0; i < 15; i++) { player.GetComponent<CharacterController>().Move(-ahead * 0.1f); Engine.RunFrames(1); }
            Engine.RunFrames(5);
            Assert.NotSame(tube.pod, player.transform.parent);

            player.SetPosition(tube.enterRoomTrigger.transform.position);
            RunUntil(() => tube.statScreen.Locked, 10);
            Assert.Equal(-1f, MiniGameScenes.Get<float>(manager, "_Time"));
            Engine.RunFrames(60);   // the pod comes down as the player walks up to it
            player.SetPosition(tube.enterTubeTrigger.transform.position);
            RunUntil(() => player.transform.parent == tube.pod && !player.myInput.enabled, 10);
            RunUntil(() => player.transform.parent == null, 6000);
            Assert.Equal(2, LevelGenManager.CurrentLevel);

            var spot = GameObject.Find("tube2").transform;
            Assert.Equal(spot.position, tube.transform.position);
            Assert.True(Vector3.Distance(player.transform.position, spot.position) < 1.5f);
            Assert.Same(manager.GeoGenerator[1], manager.CurrentGeoGenerator);
            Assert.True(player.enabled && player.myCamera.enabled);
            Assert.NotEqual(-1f, MiniGameScenes.Get<float>(manager, "_Time"));
        }

        // Level 1 (seed 1) from the start, the shotgun taken in the hub and reloaded, the level's enemies put away.
        static StrafeMan_Controller ArmedWithNoEnemies()
        {
            LevelContentsTests.Run(1, "1");
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            StartTests.Press("Reload", 60);
            LevelEconomyTests.EnemiesOff();
            return player;
        }

        // The grunt let out before the player, who fires once: the pellets hurt him.
        static void ShotAt(GameObject grunt)
        {
            grunt.SetActive(true);
            Engine.RunFrames(2);

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(20);
            Assert.True(grunt.GetComponent<HealthHandler>().health < 100f);
        }

        // Level 1 from the start, the shotgun taken in the hub: a grunt standing in the exit tube's room trigger, shot from
        // 3.5 m before it, takes the pellets (the trigger, which queries pass, stops none).
        [Fact]
        public void AGruntStandingInTheExitTubesRoomTriggerIsHurtByAShotThroughIt()
        {
            var player = ArmedWithNoEnemies();
            var room = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>().enterRoomTrigger.transform;
            player.SetPosition(room.position - room.forward * 3.5f + Vector3.down);
            player.myCamera.SetRotation(new Vector2(0f, Quaternion.LookRotation(room.forward).eulerAngles.y));
            Engine.RunFrames(10);
            var grunt = Object.Instantiate(LevelContents.Mitch(), room.position + Vector3.down, room.rotation);
            ShotAt(grunt);
        }

        // Level 1 as above: a grunt 3 m into a room past its bounds, with a clear line to a spot 2 m before them, is shot from
        // that spot: he takes the pellets (the room's bounds, a trigger box, stop no round).
        [Fact]
        public void AGruntInTheNextRoomIsHurtByAShotAcrossItsBounds()
        {
            var player = ArmedWithNoEnemies();
            var rooms = Object.FindObjectsOfType<LevelNode1>();
            Vector3 from = Vector3.zero, to = Vector3.zero;
            bool found = false;
            foreach (var a in rooms) foreach (var b in rooms)
            {
                Vector3 across = (b.transform.position - a.transform.position).normalized;
                float entry;
                if (found || a == b || !b.GetComponent<BoxCollider>().bounds.IntersectRay(new Ray(a.transform.position + Vector3.up, across), out entry)) continue;
                from = a.transform.position + across * (entry - 2f); to = from + across * 5f;
                found = !Physics.Linecast(from + Vector3.up, to + Vector3.up, ~0, QueryTriggerInteraction.Ignore) && !Physics.Linecast(from + Vector3.up * 1.7f, to + Vector3.up * 1.7f, ~0, QueryTriggerInteraction.Ignore);
            }
            Assert.True(found);
            player.SetPosition(from);
            player.myCamera.SetRotation(new Vector2(0f, Quaternion.LookRotation(to - from).eulerAngles.y));
            Engine.RunFrames(10);
            var grunt = Object.Instantiate(LevelContents.Mitch(), to, Quaternion.LookRotation(from - to));
            ShotAt(grunt);
        }
    }
}
