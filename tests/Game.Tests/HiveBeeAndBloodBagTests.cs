using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What the host gives the hives' offspring to reach and hurt the player: the insect hive's bees, the blood bag's pather and layer.
    public class HiveBeeAndBloodBagTests : SceneTest
    {
        // The canyon's insect hive (the asset its levels place), 8 m up a wall before the player, sees him and lets out
        // its bees; they home onto him, fly through him (his layer they cast past) and burst on the floor by him.
        [Fact]
        public void InsectHiveBeesBurstByThePlayer()
        {
            var player = EnemyTests.Player();
            var hive = Object.Instantiate(InsectHives.Hive(), new Vector3(0, 8, 0), Quaternion.identity);
            hive.transform.SetParent(null, true);
            var health = HealthHandler.getHandler(player);
            for (int i = 0; i < 300 && health.lastDamage == ""; i++) Engine.RunFrames(1);
            Assert.Equal("Bazooka", health.lastDamage);   // a bee's blast
            Assert.Equal(15f, hive.GetComponent<InsectHive>().totalInside);   // its first wave: one bee a launch point
        }

        // The old hive's blood bag, woken by the player, seeks him on its own pather along the floor and pops on reaching
        // him: its contact check finds him on the project's "Player" layer (30), which the host's layer table names.
        [Fact]
        public void BloodBagPopsOnThePlayer()
        {
            EnemyTests.Player();
            var bag = Object.Instantiate(TallRooms.OldHive().GetComponent<Hive>().bloodbag, new Vector3(0, 0.5f, 6), Quaternion.identity);
            bag.transform.SetParent(null, true);
            var controller = bag.GetComponent<BloodBag_Controller>();
            for (int i = 0; i < 240 && bag != null; i++) Engine.RunFrames(1);
            Assert.True(controller.woken);
            Assert.True(bag == null);   // popped (destroyed) against him
        }
    }
}
