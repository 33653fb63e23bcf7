using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class ZoneLevelTests : SceneTest
    {
        // Level N of a run as the start's game scene holds it (the level the console's setLevel asks for), built by the
        // registered zone-aware generator with the player away from the rooms, until the level is done.
        internal static LevelGenManager ZoneLevel(int level, out StrafeMan_Controller player, string seed = "1234", bool load = false, System.Action<LevelGenManager> before = null)
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            Tilde.DebugConsole.RunCommand("setLevel " + level);
            player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();
            Object.Destroy(player.GetComponentInChildren<DoomStyleWipe>(true).gameObject);   // the run is on: the menu's wipe no longer holds the view
            DoorPrefabs.KeyCardIcons(player.gameObject);
            var manager = ZoneLevels.BuildGenerator(seed);
            FirstScene.BuildMusic().transform.SetParent(manager.transform);   // as the game scene holds it
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            LevelGenManager.LoadQuickSave = load;   // a quick save's load, as Play's, from the build on
            before?.Invoke(manager);
            manager.GenerateLevel();
            RunUntil(() => manager.GetCurrentStep == manager.GetTotalSteps, 6000);
            return manager;
        }

        // The exit tube ridden: walked in, the lock waited for, into the pod, until the pod lands the player on the next level.
        internal static void RideExitTube(LevelGenManager manager, ExitTube tube, StrafeMan_Controller player)
        {
            manager.StartLevelTimer();
            player.SetPosition(tube.enterRoomTrigger.transform.position);
            RunUntil(() => tube.statScreen.Locked, 10);
            Engine.RunFrames(60);
            player.SetPosition(tube.enterTubeTrigger.transform.position);
            RunUntil(() => player.transform.parent == tube.pod, 10, State);
            RunUntil(() => player.transform.parent == null && player.myInput.enabled, 12000, State);

            // What a failed wait says: the player, the tube, the time and run, and the level's build and unload.
            string State() => "player at " + player.transform.position + " under " + player.transform.parent?.name + ", health " + player.GetComponent<HealthHandler>()?.health
                + ", tube trigger " + (tube.enterTubeTrigger != null ? tube.enterTubeTrigger.transform.position.ToString() : "gone") + ", pod " + tube.pod.position + (MiniGameScenes.Get<bool>(tube, "AlreadyGoingDown") ? " going down" : "")
                + ", timeScale " + Time.timeScale + ", mods " + LevelGenManager.CurrentMod.modset + ", seed " + manager.InUseSeed + ", level " + LevelGenManager.CurrentLevel
                + ", step " + manager.GetCurrentStep + " of " + manager.GetTotalSteps + (manager.isGenerating ? " generating" : "") + (MiniGameScenes.Get<bool>(manager, "unloading") ? ", unloading" : "");
        }

        // The canyon exit area walked into: through its door, into its loading trigger, until the next level's timer runs.
        internal static void TakeCanyonExit(LevelGenManager manager, CanyonLoader exit, StrafeMan_Controller player)
        {
            player.SetPosition(exit.EntranceDoor.transform.position);
            Engine.RunFrames(20);
            player.SetPosition(exit.transform.position);
            RunUntil(() => exit.Screen.Locked, 10);
            RunUntil(() => MiniGameScenes.Get<float>(manager, "_Time") != -1f, 6000);
        }

        // The first level of each zone is laid by its zone's generator class on its rooms, with the zone's root switched on and
        // the zone's exit in its end room: the exit tube (Icarus), the canyon exit area, the cave train, the complex slide.
        [Theory]
        [InlineData(1, typeof(LevelGeoGeneratorIcarusFour), typeof(ExitTube))]
        [InlineData(4, typeof(LevelGeoGeneratorCanyon), typeof(CanyonLoader))]
        [InlineData(7, typeof(LevelGeoGeneratorCave), typeof(CaveLoader))]
        [InlineData(10, typeof(LevelGeoGeneratorComplex), typeof(ComplexLoader))]
        public void EachZonesFirstLevelIsLaidByItsGeneratorWithItsExit(int level, System.Type generator, System.Type exit)
        {
            var manager = ZoneLevel(level, out _);
            var geo = manager.CurrentGeoGenerator;
            Assert.Equal(level, LevelGenManager.CurrentLevel);
            Assert.Equal(generator, geo.GetType());
            Assert.True(manager.ZoneGameObjects[(int)LevelGenManager.CurrentZone].activeSelf);
            Assert.Single(manager.ZoneGameObjects, z => z.activeSelf);
            Assert.Equal("Start", geo.StartNode.name);
            Assert.NotNull(geo.EndNode.GetComponentInChildren(exit));
        }
    
        // The game started on a level set from the console: Play, the level built behind the menu, then the hub's teleporter;
        // the player stands in the level's start room.
        internal static LevelGenManager TeleportIntoLevelSetFromTheConsole(int levelNumber, int buildFrames = 3000)
        {
            Tilde.DebugConsole.RunCommand("setLevel " + levelNumber);
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit", 400);
            var level = LevelGenManager.TheLevelGenManager;
            RunUntil(() => !level.isGenerating, buildFrames);
            var player = StrafeMan_Controller.playerComponent;
            var teleporter = Object.FindObjectOfType<teleportActions>();
            player.SetPosition(teleporter.transform.position);
            RunUntil(() => teleporter.teleported && player.allowMovement, 300);
            Engine.RunFrames(30);
            Assert.True(level.CurrentGeoGenerator.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
            return level;
        }

        // The game started on level 4 (the console's setLevel, read as the game scene loads): behind the menu the canyon
        // level is built; after Play, the hub's teleporter puts the player at the canyon's spawn spot in its start room and
        // switches to the canyon's lighting.
        [Fact]
        public void HubTeleporterEntersTheCanyonLevelSetFromTheConsole()
        {
            var level = TeleportIntoLevelSetFromTheConsole(4);
            Assert.IsType<LevelGeoGeneratorCanyon>(level.CurrentGeoGenerator);
            Assert.Equal(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);
        }

        // The boss level: the boss generator lays its start room high above the end room, whose scene holds the boss; he wakes
        // with the level (his shield up), and the player's damage to his cogs kills him.
        [Fact]
        public void BossLevelWakesTheBossWhoDiesOfHisCogsDamage()
        {
            var manager = ZoneLevel(13, out var player);
            Assert.IsType<BossGenerator>(manager.CurrentGeoGenerator);
            var boss = Object.FindObjectOfType<BossController>();
            Engine.RunFrames(120);
            Assert.True(boss.DamageBlocker.activeSelf);
            var health = boss.GetComponent<BossHealthHandler>();
            for (int i = 0; i < 4; i++)
            {
                var cog = health.CogHealths[i % 2];
                cog.sendDamage(player.gameObject, cog, "Bullet", 50f);
                Engine.RunFrames(60);
            }
            Assert.Equal(0f, health.health);
            Assert.True(boss.GetComponent<Animator>() == null);   // dead
        }

        // Level 3's exit tube, in its end room: walking in and stepping into the pod builds level 4, the canyon,
        // and the pod crashes onto its landing spot in the start room, where its doors are blown off and the player steps out.
        [Fact]
        public void LevelThreeTubeCrashesIntoTheCanyon()
        {
            var manager = ZoneLevel(3, out var player);
            RideExitTube(manager, manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>(), player);
            Assert.Equal(4, LevelGenManager.CurrentLevel);
            Assert.IsType<LevelGeoGeneratorCanyon>(manager.CurrentGeoGenerator);
            var spot = GameObject.Find("tube4").transform;
            Assert.Same(manager.CurrentGeoGenerator.StartNode.transform, spot.parent);
            Assert.True(manager.CurrentGeoGenerator.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up));   // out, in its start room
        }

        // Level 6's end room is the canyon exit area: once the player is in, level 7 is built around it in the cave, the
        // lighting switches to the cave's and the rain stops; the exit door's button opens the way on.
        [Fact]
        public void CanyonExitOfLevelSixBuildsTheCaveAroundIt()
        {
            var manager = ZoneLevel(6, out var player);
            var exit = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<CanyonLoader>();
            TakeCanyonExit(manager, exit, player);
            Assert.Equal(7, LevelGenManager.CurrentLevel);
            Assert.IsType<LevelGeoGeneratorCave>(manager.CurrentGeoGenerator);
            Assert.Same(exit.transform.root.GetComponent<LevelNode1>(), manager.CurrentGeoGenerator.StartNode);
            Assert.False(player.RainEffect.activeSelf);
            Engine.RunSeconds(7f);
            Assert.Equal(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);

            // The exit's stat screen, switched on as a doorway closed in its room switches on the room's behaviours, starts.
            exit.Screen.enabled = true;
            Engine.RunFrames(1);
            Assert.False(string.IsNullOrEmpty(exit.Screen.Par_text.Text));
        }
    }
}
