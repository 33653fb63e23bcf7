/*
 * Checks that the HUD follows the player. It sets health, shield, scrap and a shotgun's loaded
 * ammo directly, then reads the bar cells and counters a few frames later.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HudTests : SceneTest
    {
        [Fact]
        public void BarsAndCountersFollowThePlayersHealthShieldScrapAndAmmo()
        {
            var player = PlayerRig.Build(Vector3.zero);
            var hud = PlayerHud.Add(player);
            var man = player.GetComponent<StrafeMan_Controller>();
            // Five frames let the HUD and player finish waking before values are set.
            Engine.RunFrames(5);
            PlayerRig.Arm(player, "StrafeShotgun");
            man.hh.health = 45f;
            player.GetComponent<PkShield>().shield = 50f;
            // AddItem.Try takes the item name and amount packed in one object array.
            man.myEventHandler.AddItem.Try(new object[] { "Scrap", 500 });
            Engine.RunFrames(2);
            Assert.Equal(45, hud.Life.Num);
            Assert.Equal(5, hud.healthBar.h);          // ten cells: 45 lights five
            Assert.Equal(7, hud.shieldBar.h);          // fourteen cells: half lit
            // 8 is the shotgun's loaded count right after arming.
            Assert.Equal(8, hud.LoadedAmmo.Num);
            Assert.InRange(hud.Scrap.Num, 1, 499);    // the scrap counter climbs...
            Engine.RunFrames(30);
            Assert.Equal(500, hud.Scrap.Num);          // ...to the real count
        }
    }
}
