using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IcarusFourAndModTests : SceneTest
    {
        static readonly string[] Rooms = { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" };

        // An Icarus Four level: rooms whose doorways are the zone's plain "DoorWay", key-card door and key prefabs (the
        // door's and the key's first child holds its part), both key branches drawn between depth 1 and 2.
        static LevelGeoGeneratorIcarusFour IcarusFour(string seed)
        {
            foreach (var room in Rooms)
                LevelRooms.Furnishings[room] = node => { foreach (var d in node.GetComponentsInChildren<DoorWay1>()) d.DoorID = "DoorWay"; };
            var manager = LevelHost.NewManager(seed, 1, 4, 2, typeof(LevelGeoGeneratorIcarusFour));
            var geo = (LevelGeoGeneratorIcarusFour)manager.GeoGenerator[0];
            geo.MinDistanceForSecondBranch = geo.MinDistanceForThirdBranch = 1;
            geo.MaxDistanceForSecondBranch = geo.MaxDistanceForThirdBranch = 3;
            geo.DOORBLOCKER = geo.DOORBLOCKER2 = LevelRooms.Prefab("Key Door", d => new GameObject("Door").AddComponent<LockedDoor>().transform.SetParent(d.transform));
            geo.KeyCard = LevelRooms.Prefab("Yellow Key", k => new GameObject("YellowKeyCard").AddComponent<KeyCard>().transform.SetParent(k.transform));
            geo.KeyCard2 = LevelRooms.Prefab("Red Key", k => new GameObject("RedKeyCard").AddComponent<KeyCard>().transform.SetParent(k.transform));
            UnityEngine.Random.InitState(7);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            return geo;
        }

        static List<string> Layout(LevelGeoGenerator geo) =>
            geo.PlacedNodes.SelectMany(b => b).Select(n => n.name + n.transform.position + n.transform.eulerAngles).ToList();

        // Icarus Four lays the seeded rooms, lowers the main path, and seals a free doorway behind a yellow and a red
        // key-card door each asking for its key by name; each key lies in a placed room (over its floor).
        [Fact]
        public void IcarusFourSeedsItsLevelAndPutsEachKeyCardDoorsKeyInARoom()
        {
            var geo = IcarusFour("1234");
            var layout = Layout(geo);
            Assert.Equal("Start", geo.PlacedNodes[0][0].name);
            Assert.All(geo.PlacedNodes[0], n => Assert.Equal(-20, n.transform.position.y));
            var doors = Object.FindObjectsOfType<LockedDoor>();
            Assert.Equal(new[] { 0, 2 }, doors.Select(d => d.DoorType).OrderBy(t => t));
            foreach (var door in doors)
            {
                Assert.Equal(CardRequirement.CardRequirementType.KeyRequired, door.cardRequirement.requirementType);
                var key = Object.FindObjectsOfType<KeyCard>().Single(k => k.Color == door.DoorType);
                Assert.Equal(key.name, door.cardRequirement.requiredKeyCardName);
                Assert.Contains(geo.CurrentlyPlacedNodes.Where(n => n != null), n =>
                {
                    var b = n.GetComponent<BoxCollider>().bounds;
                    return Mathf.Abs(key.transform.position.x - b.center.x) < b.extents.x && Mathf.Abs(key.transform.position.z - b.center.z) < b.extents.z;
                });
            }
            Engine.Reset();
            Assert.Equal(layout, Layout(IcarusFour("1234")));
        }

        // The level is lowered as a whole: the key branches' rooms with the main path, so each joined doorway still meets its
        // neighbour's, and each key over its room's floor.
        [Fact]
        public void IcarusFourLowersItsBranchesAndKeysWithTheMainPath()
        {
            var geo = IcarusFour("1234");
            Assert.All(geo.CurrentlyPlacedNodes, n => Assert.Equal(-20, n.transform.position.y));
            foreach (var link in geo.CurrentlyPlacedNodes.SelectMany(n => n.getNeighbors))
                Assert.True(Vector3.Distance(link.neighborDoor.transform.position, link.neighborDoor.attachedTo.transform.position) < 0.01f);
            Assert.All(Object.FindObjectsOfType<KeyCard>(), k => Assert.InRange(k.transform.position.y, -15.5f, -0.5f));
        }

        // The complex generator yields MakeLaserTower for its merchant room from inside the "Generate Geo" step: the step
        // runs it, so the merchant room's free doorways end up sealed.
        [Fact]
        public void ComplexStepRunsTheNestedLaserTowerThatSealsTheMerchantRoom()
        {
            var manager = LevelHost.NewManager("1234", 1, geoType: typeof(LevelGeoGeneratorComplex));
            var geo = (LevelGeoGeneratorComplex)manager.GeoGenerator[0];
            geo.spawnMerchant = true;
            geo.MerchantIndex = 2;
            geo.VendorNodes.Add(LevelRooms.Prefab("Merchant Room", p => LevelRooms.BuildRoom("Closet").transform.SetParent(p.transform)).transform.GetChild(0).gameObject);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var merchant = Object.FindObjectsOfType<LevelNode1>().Single(n => n.name == "Closet(Clone)");
            Assert.NotEmpty(merchant.readonlyDoors);
            Assert.All(merchant.readonlyDoors, d => Assert.True(d.Locked));
        }

        // The game started with -mod 2: once the level generator seeds the level, the run's mods are the one given.
        [Fact]
        public void StartWithModArgumentSetsTheRunsMod()
        {
            var dll = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Play.dll");
            var info = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + dll + "\" -mod 2")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
            using (var game = System.Diagnostics.Process.Start(info))
            {
                game.StandardInput.Write("frames 300\nquit\n");
                game.StandardInput.Close();
                var output = game.StandardOutput.ReadToEnd();
                Assert.True(game.WaitForExit(60000));
                Assert.Contains("mods: " + LevelGenManager.RunMod.LowGrav + "\n", output);
            }
        }

        // `-mod 9` (the copter mod): level 1, laid behind the menu, snaps its rooms by their doorway portals' hulls and
        // turns each about its doorway; the level is done, its end room kept level.
        [Fact]
        public void TheCopterModLaysLevelOneByItsDoorwayHulls()
        {
            Assert.Null(CommandLineParser.Seed);   // the start's arguments parsed
            CommandLineParser.mod.addMod(LevelGenManager.RunMod.Copter);   // as `-mod 9` is parsed
            var manager = LevelContentsTests.Run(1, "2");
            Assert.True(LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, manager.CurrentGeoGenerator.EndNode.transform.eulerAngles.z), 1);
        }

        // `-mod 21` (super user hot): in the hub, the player standing still, time all but stops and the HUD flashes the
        // super hot line word by word.
        [Fact]
        public void TheSuperUserHotModFlashesItsLineInTheHub()
        {
            Assert.Null(CommandLineParser.Seed);   // the start's arguments parsed
            CommandLineParser.mod.addMod(LevelGenManager.RunMod.SuperUserHot);   // as `-mod 21` is parsed
            LevelContentsTests.Run(1, "1");
            var line = StrafeMan_Controller.playerComponent.superhotText;
            for (int i = 0; i < 1200 && !line.text.enabled; i++) Engine.RunFrames(1);
            Assert.Equal("SUPER", line.text.text);
            Assert.True(line.whiteFlash.enabled);
            Assert.True(Time.timeScale < 0.01f);
            UnityEngine.Input.SetKey(KeyCode.W, true);   // walking: time back to full speed
            Engine.RunFrames(30);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Assert.True(Time.timeScale > 0.9f);
        }
    }
}
