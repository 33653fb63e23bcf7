using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests2 : SceneTest
    {
        static GameObject Player(Vector3 at)
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(at);
            EnemyPrefabs.JoinPlayer(player);
            Engine.RunFrames(10);
            return player;
        }

        static int LiveScrap() { return Object.FindObjectsOfType<Scrap>().Length; }

        [Fact]
        public void BreakingAScrapCratePopsItsLidAndEachFurtherHitSpillsScrap()
        {
            var player = Player(new Vector3(0f, 0f, -20f));
            var crate = PropPrefabs.ScrapCrate(new Vector3(0f, 0.5f, 5f));
            Engine.RunFrames(5);
            var hh = crate.myHealth;
            hh.sendDamage(player, hh, "Bullet", 150f);
            Engine.RunFrames(2);
            Assert.Equal(0, LiveScrap());

            hh.sendDamage(player, hh, "Bullet", 300f);   // lethal: pops the lid, throws the first scrap
            Engine.RunFrames(30);
            Assert.Equal(1, LiveScrap());
            Assert.NotNull(crate.CrateTop.GetComponent<HealthHandler>());
            Assert.Equal(crate.TotalHealthForScrapCrate, hh.health);

            // the crate weighs each hit against the health it had before it: 170 crosses 320 and 240, spilled on the next hit
            hh.sendDamage(player, hh, "Bullet", 170f);
            Engine.RunFrames(2);
            Assert.Equal(1, LiveScrap());
            hh.sendDamage(player, hh, "Bullet", 10f);
            Engine.RunFrames(2);
            Assert.Equal(3, LiveScrap());
            Assert.Equal(1, crate.layers.Count(l => !l.activeSelf));
        }
    }
}
