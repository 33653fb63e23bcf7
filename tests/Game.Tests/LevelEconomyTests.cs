using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelEconomyTests : SceneTest
    {
        static T Placed<T>() where T : Component { return Object.FindObjectsOfType<T>().First(c => c.name.EndsWith("(Clone)")); }

        // The level's own enemies off, as they move on real time (also for the door and set-piece tests): before a press at
        // a shop, a press missed the dispenser once in CI, and the cave bench's price test once ended with a scrap piece
        // (75) more, once with the press missed; the Icarus vendor's press once missed under load. Those still to come off
        // too: the rooms' held grunts, let out when seen, and the closets' gluttons, let out at the player within 15-30 m
        // (level 1, seed 12: three gluttons and a grunt out 17-21 m from the vendor, after the player was put there). The
        // merchants stay: their shops are what the merchant tests work.
        internal static void EnemiesOff()
        {
            foreach (var enemy in Object.FindObjectsOfType<Enemy_Controller>()) if (!(enemy is Merchant_Controller)) enemy.gameObject.SetActive(false);
            foreach (var spawner in Object.FindObjectsOfType<SectrSpawner>()) spawner.Armed = false;
            foreach (var closet in Object.FindObjectsOfType<MonsterCloset>()) closet.enabled = false;
        }

        // Level 1 from the start: a wooden crate rolled (seeded) to hold the credit card and the scrap crate broken open;
        // the player walking over what they spill takes it, and the HUD counts the credits and scrap.
        [Fact]
        public void LevelCratesSpillCreditsAndScrapThatTheHudCounts()
        {
            LevelContentsTests.Run(1);
            var player = StrafeMan_Controller.playerComponent;
            var hud = player.HudGameObject.GetComponent<HudAnimator>();
            var wooden = Placed<WoodenCrate>();
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(1);
            wooden.PlacedByGeneration(null);
            var hh = wooden.GetComponent<HealthHandler>();
            hh.sendDamage(player.gameObject, hh, "Bullet", 50f);
            Engine.RunFrames(2);
            var card = Object.FindObjectsOfType<Credits>().Single(c => c.gameObject.activeInHierarchy);
            player.SetPosition(card.transform.position);
            Engine.RunFrames(30);
            int credits = player.myEventHandler.GetItemCount.Send("Credit");
            Assert.Contains(credits, new[] { 5, 15, 25 });
            Assert.Equal(credits, hud.Cash.Num);

            var crate = Placed<ScrapCrate>();
            for (int i = 0; i < 4; i++) { crate.myHealth.sendDamage(player.gameObject, crate.myHealth, "Bullet", 400f); Engine.RunFrames(30); }
            foreach (var scrap in Object.FindObjectsOfType<Scrap>().Where(s => s.gameObject.activeInHierarchy).ToList())
            {
                player.SetPosition(scrap.transform.position);
                Engine.RunFrames(20);
            }
            int got = player.myEventHandler.GetItemCount.Send("Scrap");
            Assert.True(got > 0);
            Engine.RunFrames(60);
            Assert.Equal(got, hud.Scrap.Num);
        }

        // Level 1's upgrade machine offers one half, as its code picks on placing, and once the hub's gun is taken its sign
        // shows the offered mode's picture for that gun. The player, in through the teleporter, hands the gun in
        // (Interact): fists meanwhile, then the gun back with the offered mode.
        [Fact]
        public void TheLevelsUpgradeMachineGivesTheGunBackWithTheModeItOffers()
        {
            LevelContentsTests.Run(1, "1");
            PkShield.godMode(new[] { "1" });   // the console's god mode: the level's shooters don't end the wait
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            player.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(300);
            var machine = Placed<UpgradeSpawnable>();
            bool primary = machine.transform.GetChild(0).gameObject.activeSelf;
            Assert.NotEqual(primary, machine.transform.GetChild(1).gameObject.activeSelf);
            var shown = machine.Signs[0].material.mainTexture.name;
            Assert.StartsWith(primary ? "PrimaryShotgun" : "SecondaryShotgun", shown);

            player.SetPosition(machine.transform.position);
            Engine.RunFrames(10);
            StartTests.Press("Interact", 60);
            Assert.Equal("MeleeFists", player.myEventHandler.CurrentWeaponName.Get());
            Engine.RunFrames(700);
            Assert.Equal("StrafeShotgun", player.myEventHandler.CurrentWeaponName.Get());
            Assert.True(player.myEventHandler.CurrentWeapon.Get().gameObject.activeInHierarchy);   // in hand, the camera still on
            var gun = player.UpgradeWeaponType;
            int mode = shown[shown.Length - 1] - '0';
            Assert.Equal(mode % (primary ? gun.PrimaryFires.Length : gun.SecondaryFires.Length), primary ? gun.currentPrimaryFire : gun.currentSecondaryFire);
        }

        // Falling through the map in a level loads the glitch merchant's scene: the player is put at its spawn, falls past
        // its store item and the glitched copies, takes one, and 2 s later is back where it last stood.
        [Fact]
        public void FallingThroughTheMapVisitsTheGlitchMerchantAndTakesItsItem()
        {
            LevelContentsTests.Run(1);
            var player = StrafeMan_Controller.playerComponent;
            var safe = player.transform.position;
            player.StartCoroutine(player.PlayerFellThroughTheMapGoNuts());
            Engine.RunFrames(10);
            Assert.True(player.transform.position.y < -400f);
            Assert.False(LevelGenManager.AllowGlitchMerchantThisLevel);
            Engine.RunFrames(200);
            Assert.Equal(1, StrafeMan_Controller.itemPool.storeItems.Where(i => i.teleporterPart == 0).Sum(i => player.myEventHandler.GetItemCount.Send(i.name)));
            Assert.True(Vector3.Distance(player.transform.position, safe) < 2f);
        }

        // Level 1 places a food dispenser on a room's wall; the player facing it presses Interact: one food drops out and
        // its stock goes down by one (seed 18: beside a doorway, whose door's trigger reaches in front of it).
        [Fact]
        public void TheLevelsFoodDispenserDropsFoodWhenUsed()
        {
            LevelContentsTests.Run(1, "18");
            var dispenser = Placed<FoodDispenser>();
            var player = StrafeMan_Controller.playerComponent;
            EnemiesOff();
            player.SetPosition(dispenser.transform.position + dispenser.transform.forward * 1.6f);
            player.myCamera.SetRotation(new Vector2(0f, Quaternion.LookRotation(-dispenser.transform.forward).eulerAngles.y));
            Engine.RunFrames(10);
            int stock = dispenser.startCount;
            Assert.InRange(stock, 2, 5);
            StartTests.Press("Interact");
            Assert.Equal(stock - 1, dispenser.startCount);
            Assert.Single(Object.FindObjectsOfType<FoodPickUp>(), f => f.name == "Food(Clone)");
        }

        // Level 1's end room (Icarus Four's vendor room, the generator's EndNode) holds the vendor's terminals, stocked once
        // the level is done (the first one the teleporter's first part); the player facing it with the credits for it
        // presses Interact and buys it.
        [Fact]
        public void TheIcarusVendorSellsTheTeleportersFirstPartForCredits()
        {
            var manager = LevelContentsTests.Run(1);
            var pos = Object.FindObjectOfType<MerchantPOS>();
            Assert.Same(manager.CurrentGeoGenerator.EndNode, pos.GetComponentInParent<LevelNode1>());
            var part = StrafeMan_Controller.itemPool.storeItems[13];
            Assert.Equal(part.cost.ToString(), pos.Computers[0].GetComponentInChildren<TextMesh>().text);
            var player = StrafeMan_Controller.playerComponent;
            player.myEventHandler.AddItem.Try(new object[] { "Credit", part.cost + 10 });
            EnemiesOff();
            LevelEconomy.StandAtShop(pos.Computers[0]);
            Engine.RunFrames(10);
            var eye = player.myCameraComponent.transform;
            string seen = Physics.Raycast(eye.position, eye.forward, out var hit, 2.5f) ? hit.collider.name + " at " + hit.distance : "nothing";
            StartTests.Press("Interact");
            Assert.True(pos.ItemHangers[0].BeenPurchased, "Interact's ray met " + seen + " from " + eye.position + "; enemies out: " + Object.FindObjectsOfType<Enemy_Controller>().Length);
            Assert.Equal(10, player.myEventHandler.GetItemCount.Send("Credit"));
        }

        // Once the merchant was angered, the next level's vendor terminals show his punishment price (x3) in red: the price
        // text, a TextMesh, keeps the MeshRenderer the engine adds with it.
        [Fact]
        public void AnAngeredMerchantsNextVendorShowsTriplePricesInRed()
        {
            var manager = LevelContentsTests.Run(1);
            Merchant_Controller.Angry = true;
            LevelContentsTests.Canyon(manager, before: 1);
            var pos = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<MerchantPOS>();
            var price = pos.Computers[0].GetComponentInChildren<TextMesh>();
            Assert.Equal((StrafeMan_Controller.itemPool.storeItems[13].cost * 3).ToString(), price.text);
            Assert.Equal(Color.red, price.color);
        }

        // Level 1's bench: the player before its top-left button (`goto Button TopLeft`), looking at it, presses Interact: the
        // bench takes its 100 scrap and its belt brings the shells out to him (25 more of the common Ammo).
        [Fact]
        public void TheLevelsBenchSellsShellsForScrapAtItsButton()
        {
            LevelContentsTests.Run(1);
            EnemiesOff();
            var events = StrafeMan_Controller.playerComponent.myEventHandler;
            events.AddItem.Try(new object[] { "Scrap", 150 });
            LevelEconomy.StandAtShop(Placed<Bench>().transform.Find("Button TopLeft").gameObject);
            Engine.RunFrames(30);
            int scrap = events.GetItemCount.Send("Scrap"), ammo = events.GetItemCount.Send("Ammo");   // with what lay where he stands
            StartTests.Press("Interact");
            Assert.Equal(scrap - 100, events.GetItemCount.Send("Scrap"));
            Engine.RunFrames(600);
            Assert.Equal(ammo + 25, events.GetItemCount.Send("Ammo"));
        }

        // Level 1's bench (seed 1): its small armour (`Button TopRight`, 150 scrap) comes out a shield battery (25 shield), and
        // the undo-gun press, the upgraded shotgun stripped, brings out a scrap piece (75 scrap).
        [Fact]
        public void TheLevelsBenchGivesShieldForItsArmourAndScrapForAnUndoneGun()
        {
            LevelContentsTests.Run(1, "1");
            EnemiesOff();
            var events = StrafeMan_Controller.playerComponent.myEventHandler;
            events.AddItem.Try(new object[] { "Scrap", 150 });
            events.Shield.Set(12f);   // below full: a battery is left where it lies while the shield is full
            LevelEconomy.StandAtShop(Placed<Bench>().transform.Find("Button TopRight").gameObject);
            Engine.RunFrames(30);
            float shield = events.Shield.Get(); int scrap = events.GetItemCount.Send("Scrap");
            StartTests.Press("Interact");
            Engine.RunFrames(600);
            Assert.Equal(shield + 25, events.Shield.Get());
            StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;   // the hub's choice
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Tilde.DebugConsole.RunCommand("setPrimary 1");
            LevelEconomy.StandAtShop(Placed<Bench>().transform.Find("UndoGun").gameObject);
            Engine.RunFrames(30);
            StartTests.Press("Interact");
            Engine.RunFrames(600);
            Assert.Equal(scrap - 150 + 75, events.GetItemCount.Send("Scrap"));
        }

        // Level 8's bench, the first the run's game scene builds: the cave's price, 1100 scrap for the small ammo (100 and
        // half the zone's 2000, once), so 1100 scrap buys it.
        [Fact]
        public void TheCaveLevelsBenchAsksItsZonesPriceOnce()
        {
            LevelContentsTests.Run(8);
            EnemiesOff();
            var events = StrafeMan_Controller.playerComponent.myEventHandler;
            events.AddItem.Try(new object[] { "Scrap", 1100 });
            LevelEconomy.StandAtShop(Placed<Bench>().transform.Find("Button TopLeft").gameObject);
            Engine.RunFrames(30);
            int scrap = events.GetItemCount.Send("Scrap");   // with what lay where he stands
            StartTests.Press("Interact");
            Assert.Equal(scrap - 1100, events.GetItemCount.Send("Scrap"));
        }

        // Each loot a level's wooden crate rolls, dropped by the player as the crate drops it, is taken as its code counts
        // it: the credit card, food (health), a shield battery, a blood bag, scrap and ammo.
        [Fact]
        public void TheWoodenCratesLootIsTakenByThePlayer()
        {
            LevelContentsTests.Run(1);
            var player = StrafeMan_Controller.playerComponent;
            var events = player.myEventHandler;
            var loot = Placed<WoodenCrate>().RandomLoot.PossibleObjects.Select(o => (GameObject)o.Obj).ToArray();
            System.Func<int> health = () => Mathf.RoundToInt(player.hh.health);
            System.Func<int> shield = () => Mathf.RoundToInt(events.Shield.Get());
            var counts = new System.Func<int>[] { () => events.GetItemCount.Send("Credit"), health, shield,
                () => events.GetItemCount.Send("StrafeBloodbag"), () => events.GetItemCount.Send("Scrap"), () => events.GetItemCount.Send("Ammo") };
            var gains = new[] { 5, 10, 25, 1, 75, 25 };
            player.hh.health = 50f;
            events.Shield.Set(50f);
            for (int i = 0; i < counts.Length; i++)
            {
                int before = counts[i]();
                var drop = Object.Instantiate(loot[i], player.transform.position + Vector3.up, Quaternion.identity);
                if (drop.GetComponent<Credits>() != null) drop.GetComponent<Credits>().SetValue(0);
                Engine.RunFrames(150);
                Assert.True(gains[i] == counts[i]() - before, loot[i].name);
            }
        }

        // The hub's shortcut teleporters: with the canyon teleporter's four parts saved, its sockets show installed, the
        // cave's first socket stays a ghost, and the enabler shows the one-teleporter group with its pad to level 4.
        [Fact]
        public void TheHubShowsTheShortcutPadOfAWholeTeleporter()
        {
            var save = STRAFESave.GetCachedSave();
            for (int i = 0; i < 4; i++) save.teleporterParts[i] = true;
            LevelContentsTests.Run(1);
            var sockets = Object.FindObjectsOfType<TeleporterShortcutControl>();
            Assert.All(sockets.Where(c => c.teleporterID == TeleporterShortcutControl.PartID.Canyon), c => Assert.Equal("Fixed", c.GetComponent<Renderer>().material.name));
            Assert.Equal("Ghost", sockets.Single(c => c.teleporterID == TeleporterShortcutControl.PartID.Burbs && c.thisPart == 0).GetComponent<Renderer>().material.name);
            var pad = Object.FindObjectsOfType<ShortCutTeleporter>().Single();
            Assert.Equal("OneTeleporter", pad.transform.parent.parent.name);
            Assert.Equal(4, pad.levelToTeleportTo);
        }
    }
}
