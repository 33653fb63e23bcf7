using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IcarusTwoAndThreeTests : SceneTest
    {
        static List<string> Layout(LevelGeoGenerator geo) =>
            geo.PlacedNodes.SelectMany(b => b).Concat(new[] { geo.EndNode }).Where(n => n != null).Select(n => n.name + n.transform.position + n.transform.eulerAngles).ToList();

        static LevelGeoGeneratorIcarusThree IcarusThree(string seed)
        {
            var manager = LevelHost.NewManager(seed, 3, 3, 13, typeof(LevelGeoGeneratorIcarusThree));
            var geo = (LevelGeoGeneratorIcarusThree)manager.GeoGenerator[2];
            IcarusRooms.Equip(geo, ref geo.DOORBLOCKER, ref geo.KeyCard, ref geo.DOORBLOCKER2, ref geo.KeyCard2);
            UnityEngine.Random.InitState(7);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            return geo;
        }

        // Icarus Three lays the seeded rooms with side rooms 13 doors deep, seals a free doorway at most 4 deep behind a
        // yellow key-card door with its key in that room, a second one deeper behind a red key-card door, and ends the
        // main path on a vendor room whose free doorways all ask for the yellow key.
        [Fact]
        public void IcarusThreeSeedsItsLevelWithTheYellowKeyBranchAndVendorEnd()
        {
            var geo = IcarusThree("1234");
            var layout = Layout(geo);
            Assert.Equal(14, geo.PlacedNodes.Count);
            var doors = Object.FindObjectsOfType<LockedDoor>().Where(d => d.gameObject != geo.gameObject).ToList();
            var red = Assert.Single(doors, d => d.DoorType == 2);
            Assert.Equal("RedKeyCard", red.cardRequirement.requiredKeyCardName);
            doors.Remove(red);
            Assert.All(doors, d => Assert.Equal((0, CardRequirement.CardRequirementType.KeyRequired, "YellowKeyCard"),
                (d.DoorType, d.cardRequirement.requirementType, d.cardRequirement.requiredKeyCardName)));
            var vendor = Assert.IsType<LevelNodePropable>(geo.EndNode);
            Assert.Equal(vendor.readonlyDoors.Count + 1, doors.Count);
            var key = Object.FindObjectsOfType<KeyCard>().Single(k => k.Color == 0);
            var keyRoom = geo.PlacedNodes.Take(5).SelectMany(b => b).Single(n => n.transform.position + Vector3.up * 5 == key.transform.position);
            Assert.Contains(doors, d => keyRoom.readonlyDoors.Any(w => w.attachedTo == null && d.transform.position == w.transform.position + Vector3.up * 15 + w.transform.forward * 10));
            Engine.Reset();
            Assert.Equal(layout, Layout(IcarusThree("1234")));
        }
    

        static LevelGeoGeneratorIcarusTwo IcarusTwo(string seed)
        {
            var manager = LevelHost.NewManager(seed, 2, 3, 1, typeof(LevelGeoGeneratorIcarusTwo));
            IcarusRooms.LayIcarusTwo(manager);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            return (LevelGeoGeneratorIcarusTwo)manager.GeoGenerator[1];
        }

        // Icarus Two lays every room of its scene from the seed: the open keypad door room on the grid's top room, the
        // rest in stages, then takes the closing keypad door room out and puts it on the open room's locked keypad door.
        [Fact]
        public void IcarusTwoSeedsItsLevelAndClosesTheKeypadDoorLast()
        {
            var geo = IcarusTwo("1234");
            var layout = Layout(geo);
            var rooms = Object.FindObjectsOfType<LevelNode1>();
            Assert.Equal(rooms.OrderBy(n => n.name), geo.CurrentlyPlacedNodes.OrderBy(n => n.name));
            var open = rooms.Single(n => n.name.StartsWith("Open"));
            Assert.Contains(open.getNeighbors, l => l.neighborNode == LevelGenManager.TheLevelGenManager.gridLyout.TopNode);
            var keypad = open.readonlyDoors.Single(d => d.Locked);
            Assert.Same(geo.ClosingKeyNode, keypad.attachedTo.myLevelNode);
            Assert.Same(geo.ClosingKeyNode, geo.PlacedNodes.Last(s => s.Count > 0).Single());
            Engine.Reset();
            Assert.Equal(layout, Layout(IcarusTwo("1234")));
        }
    }
}
