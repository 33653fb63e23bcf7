using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The host's gaps that kept enemies of issue 28 unplaced: the insect hive's bees, the blood bag's own pather.
    public class HostGapTests : SceneTest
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

        // The old hive's blood bag, woken by the player, seeks him on its own pather, which presses it down as it goes:
        // it rolls along the floor to him rather than sinking through it.
        [Fact]
        public void BloodBagSeeksThePlayerAlongTheFloor()
        {
            EnemyTests.Player();
            var bag = Object.Instantiate(TallRooms.OldHive().GetComponent<Hive>().bloodbag, new Vector3(0, 0.5f, 6), Quaternion.identity);
            bag.transform.SetParent(null, true);
            Engine.RunFrames(120);
            Assert.True(bag.GetComponent<BloodBag_Controller>().woken);
            Assert.Equal(0.5f, bag.transform.position.y, 1);
            Assert.InRange(bag.transform.position.z, 8.5f, 9.5f);   // against him
        }
    }
}
