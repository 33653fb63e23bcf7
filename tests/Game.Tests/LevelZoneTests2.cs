using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelZoneTests2 : SceneTest
    {
        // The complex generator builds on the base placement, then hangs the merchant's room off a free doorway of the
        // main-path room at MerchantIndex, sealing that doorway.
        [Fact]
        public void ComplexGeneratorHangsTheMerchantOffTheMainPath()
        {
            var manager = LevelHost.NewManager("1234", 1, geoType: typeof(LevelGeoGeneratorComplex));
            var merchant = LevelRooms.BuildRoom("Closet");
            merchant.transform.SetParent(LevelRooms.Prefab("[merchant holder]", _ => { }).transform.parent, false);
            var geo = (LevelGeoGeneratorComplex)manager.GeoGenerator[0];
            geo.spawnMerchant = true;
            geo.MerchantIndex = 2;
            geo.VendorNodes.Add(merchant.gameObject);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var path = geo.PlacedNodes[0];
            Assert.Equal("Start", path[0].name);
            Assert.Equal("End", path.Last().name);
            var host = path[2];
            var sealedDoor = host.readonlyDoors.Single(d => d.Locked && !d.gameObject.activeSelf);
            var placed = Object.FindObjectsOfType<LevelNode1>().Single(n => n.name == "Closet(Clone)");
            Assert.Equal(host.transform, placed.transform.parent.parent);
            var expected = sealedDoor.transform.position - sealedDoor.transform.forward * 35 - new Vector3(0, 20, 0);
            Assert.True(Vector3.Distance(expected, placed.transform.position) < 0.01f, placed.transform.position + " " + expected);
            Assert.False(host.GetComponent<BoxCollider>().bounds.Contains(placed.transform.position + Vector3.up * 20)); // outside the doorway
        }
    }
}
