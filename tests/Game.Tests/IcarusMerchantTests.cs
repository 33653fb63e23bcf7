using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class IcarusMerchantTests : SceneTest
    {
        // Level 2 from the start (the console's setLevel): Play, the hub's teleporter into Icarus Two's start room, whose shop
        // lies under it. The door opens to the player walking up, shuts behind him at the ladder's foot; before the hologram
        // a line is refused with too few credits and sold with enough (its pickup, 25 ammo, taken); the merchant shot, both
        // doors lock, and the unlock terminal's computer opens the exit door.
        [Fact]
        public void TheIcarusMerchantSellsAHologramLineAndHisTerminalUnlocksTheAmbush()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var player = MerchantTests.ZoneLevel(2);
            var entrance = GameObject.Find("MerchantEntrance").GetComponent<MerchantEntrance>();
            var exit = GameObject.Find("MerchantExitDoor").GetComponent<MerchantEntrance>();
            float shut = exit.transform.localPosition.y;
            player.SetPosition(GameObject.Find("WalkUp").transform.position);
            RunUntil(() => entrance.transform.localPosition.y > 3.9f, 300);
            player.SetPosition(GameObject.Find("Ladder").transform.position);
            RunUntil(() => entrance.transform.localPosition.y < 0.1f, 300);
            Assert.Equal(MusicController.Zone.Shop, MusicController.TheMusicController.CurrentTrackZone);

            player.SetPosition(GameObject.Find("HologramArea").transform.position);
            Engine.RunFrames(90);   // the hologram grown to its height
            var line = GameObject.Find("Selection #1: Background");
            IcarusMerchant.StandBefore(line);
            Engine.RunFrames(20);
            Assert.True(line == player.selectedButton, "looked at " + player.selectedButton + " from " + player.myCamera.transform.position.ToString("F3") + " along " + player.myCamera.transform.forward.ToString("F3") + ", line 1 " + line.GetComponent<Collider>().bounds.ToString("F3") + ", line 2 " + GameObject.Find("Selection #2: Background").GetComponent<Collider>().bounds.ToString("F3"));
            var credits = player.myEventHandler;
            credits.AddItem.Try(new object[] { "Credit", 24 });
            StartTests.Press("Interact", 60);
            Assert.Equal(24, credits.GetItemCount.Send("Credit"));
            int ammo = credits.GetItemCount.Send("Ammo");
            credits.AddItem.Try(new object[] { "Credit", 6 });
            StartTests.Press("Interact", 60);
            Assert.Equal(5, credits.GetItemCount.Send("Credit"));
            Assert.Equal(ammo + 25, credits.GetItemCount.Send("Ammo"));

            var merchant = GameObject.Find("IcarusMerchantMan");
            merchant.GetComponent<HealthHandler>().sendDamage(player.gameObject, merchant.GetComponent<HealthHandler>(), "Bullet", 5f);
            Engine.RunFrames(10);
            Assert.False(entrance.MerchantHappy);
            Assert.Equal(MerchantEntrance.Colors.Red, exit.GetCurrentColor());
            IcarusMerchant.StandBefore(GameObject.Find("MerchantComputer"));
            Engine.RunFrames(10);
            StartTests.Press("Interact", 200);
            Assert.True(entrance.MerchantHappy);
            Assert.True(exit.transform.localPosition.y > shut + 3.9f);
            Assert.Null(GameObject.Find("UnlockTerminalScreen"));
            System.Console.WriteLine("icarus merchant: " + sw.ElapsedMilliseconds + " ms");
        }

        // The hologram grown before the player, the merchant shot: it shrinks to nothing and goes out.
        [Fact]
        public void TheShotMerchantsHologramShrinksToNothingAndGoesOut()
        {
            var player = MerchantTests.ZoneLevel(2);
            player.SetPosition(GameObject.Find("Ladder").transform.position);
            Engine.RunFrames(30);
            player.SetPosition(GameObject.Find("HologramArea").transform.position);
            Engine.RunFrames(90);
            var screen = GameObject.Find("HologramScreen");
            Assert.True(screen.transform.localScale.y > 0.5f);

            var merchant = GameObject.Find("IcarusMerchantMan");
            merchant.GetComponent<HealthHandler>().sendDamage(player.gameObject, merchant.GetComponent<HealthHandler>(), "Bullet", 5f);
            Engine.RunFrames(180);
            Assert.False(screen.activeSelf);
            Assert.Equal(0f, screen.transform.localScale.y);
        }
    }
}
