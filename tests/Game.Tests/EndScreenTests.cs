/*
 * Checks the end-of-run screens: the stats screen after a death, the classic branch that spends a
 * life and reloads the quick save instead, a real death in a level followed back to the menu's
 * Stats page, and the scrolling credits. Died builds a player with a HUD and a minimal
 * LevelGenManager, then seeds the run totals the stats screen reads. Field reads the screen's
 * members by reflection, public or not, so the tests can check its texts and objects directly.
 * Each test begins by calling NextRun.Start() in the constructor.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EndScreenTests : SceneTest
    {
        public EndScreenTests() { NextRun.Start(); }

        /// <summary>
        /// The LevelGen object is made inactive before LevelGenManager is added, so the component's
        /// Awake does not run while the static manager, level and empty mod set are assigned. The
        /// five frames let the player rig start before the totals are written. A DamageStat of 2 is
        /// what the damage bar checks read later.
        /// </summary>
        static StrafeMan_Controller Died(int level, int scrap, int kills)
        {
            var player = PlayerRig.Build(Vector3.zero);
            PlayerHud.Add(player);
            var go = new GameObject("LevelGen");
            go.SetActive(false);
            LevelGenManager.TheLevelGenManager = go.AddComponent<LevelGenManager>();
            LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();
            LevelGenManager.CurrentLevel = level;
            LevelGenManager.CurrentMod = new ModSet();
            Engine.RunFrames(5);
            var man = player.GetComponent<StrafeMan_Controller>();
            man.myEventHandler.TotalScrap.Set(scrap);
            man.myEventHandler.TotalKills.Set(kills);
            man.myEventHandler.DamageStat.Set(2);
            return man;
        }

        /// <summary>
        /// The field is always looked up on StatsScreenMenuController, whatever object is passed. A
        /// misspelled name makes the test fail with an exception rather than with an assertion.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)typeof(StatsScreenMenuController).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
        }

        [Fact]
        public void DeathShowsTheRunsStatsTurnsScrapIntoXpAndRevealsTheMenuOnAKey()
        {
            // Level 5, 37 scrap and 12 kills. Each number is checked on the screen below, and the
            // scrap comes back as 37 × 50 = 1850 XP.
            Died(5, 37, 12);
            // A quick save is planted so the test can see the lost run clear it.
            STRAFESave.GetCachedSave().quickSave = new QuickSave { CurrentLevel = 5 };
            var screen = EndScreens.StatsScreen(new GameObject("StatsScreen"));
            screen.gameObject.SetActive(true);
            Assert.Equal("12", Field<Text>(screen, "KillsStatText").text);
            Assert.Equal("37", Field<Text>(screen, "ScrapStatText").text);
            Assert.Contains("12", Field<Text>(screen, "AdlibbedDeathDescriptionText").text);
            // The pip groups are indexed by zone, so [1] is the second zone.
            var canyon = Field<Transform[]>(screen, "ZoneLevelPipGroups")[1];
            Assert.True(canyon.GetChild(1).GetChild(0).gameObject.activeSelf);      // level 5: the run ended on the canyon's second level
            Assert.False(canyon.GetChild(2).gameObject.activeSelf);
            var damage = Field<Transform>(screen, "DamageBar");
            // With DamageStat at 2, the bar lights its second child but not its third.
            Assert.True(damage.GetChild(1).gameObject.activeSelf && !damage.GetChild(2).gameObject.activeSelf);

            Engine.RunFrames(100);                                       // the blood wipe passes, the XP bar fills
            Assert.Equal(-1, LivesCounter.Lives);
            Assert.Null(STRAFESave.GetCachedSave().quickSave);           // a lost run ends its quick save
            Assert.Equal(37 * 50f, STRAFESave.GetCachedSave().UnlockableXP);
            Assert.False(Field<GameObject>(screen, "BaseWindow").activeSelf);   // waiting for a key
            // The base window and the event system only come on after the key is held through the
            // reveal.
            UnityEngine.Input.SetKey(KeyCode.Space, true);
            Engine.RunFrames(90);
            UnityEngine.Input.SetKey(KeyCode.Space, false);
            Assert.True(Field<GameObject>(screen, "BaseWindow").activeSelf);
            Assert.True(screen.EventSystem.enabled);                     // the reveal is done: the menu takes input
        }

        [Fact]
        public void ClassicRunWithLivesLeftSpendsALifeAndReloadsTheQuickSaveInsteadOfTheStats()
        {
            Died(5, 37, 12);
            // The StandardFPS mod with two lives left sends the same death down the classic branch
            // instead of the stats.
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.StandardFPS);
            LivesCounter.Lives = 2;
            // The machine gun in the quick save has to reappear as QuickWeapon for the reload.
            STRAFESave.GetCachedSave().quickSave = new QuickSave { CurrentLevel = 5, Primary = StrafeMan_Controller.primaryGun.Machinegun };
            var screen = EndScreens.StatsScreen(new GameObject("StatsScreen"));
            screen.gameObject.SetActive(true);
            Engine.RunFrames(100);
            // Two lives become one, the reload flag is raised and the quick save is kept for it.
            Assert.Equal(1, LivesCounter.Lives);
            Assert.True(LevelGenManager.LoadQuickSave);
            Assert.Equal(StrafeMan_Controller.primaryGun.Machinegun, LevelGenManager.QuickWeapon);
            Assert.NotNull(STRAFESave.GetCachedSave().quickSave);
            Assert.Equal(0f, STRAFESave.GetCachedSave().UnlockableXP);    // no XP until the run is over
        }

        // From the start: in through the teleporter, the player left beside a grunt of level 1, whose swings kill him; the
        // stats screen names the killer and the run's time; Continue saves and goes back to the menu, whose options Stats
        // page shows that run.
        [Fact]
        public void GruntKillsThePlayerInALevelTheStatsNameItAndTheOptionsStatsPageKeepsTheRun()
        {
            LevelContentsTests.Run(1, "1");
            foreach (var closet in Object.FindObjectsOfType<MonsterCloset>()) closet.enabled = false;   // their gluttons kept in: the grunt kills
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(300);
            // The grunt picked is a spawned instance, told apart by its "(Clone)" suffix.
            var mitch = Object.FindObjectsOfType<Mitch_Controller>().First(m => m.name.EndsWith("(Clone)"));
            // Three units in front of the grunt puts the player within its reach straight away.
            player.SetPosition(mitch.transform.position + mitch.transform.forward * 3f);
            StatsScreenMenuController screen = null;
            // Polls every 10 frames, up to 6000 frames in all, and stops as soon as the stats
            // screen exists.
            for (int i = 0; i < 600 && screen == null; i++) { Engine.RunFrames(10); screen = Object.FindObjectOfType<StatsScreenMenuController>(); }
            Assert.NotNull(screen);
            Assert.Equal("MITCH", Field<Text>(screen, "KilledByStatText").text);
            Assert.NotEqual("00:00", Field<Text>(screen, "TimeStatText").text);
            Assert.Contains("A MITCH", Field<Text>(screen, "AdlibbedDeathDescriptionText").text);
            Engine.RunFrames(300);
            StartTests.Press("Submit", 300);
            // Waits up to 3000 single frames for the main menu controller to appear.
            for (int i = 0; i < 3000 && MainMenuController.TheMainMenuController == null; i++) Engine.RunFrames(1);
            Assert.NotNull(MainMenuController.TheMainMenuController);

            // The options lamp's Stats page shows the run as the save kept it.
            StartTests.Press(KeyCode.LeftArrow, 10);
            StartTests.Press(KeyCode.LeftArrow, 10);
            StartTests.Press("Submit", 60);
            MurderzoneDeathAndConnectorTests.Click("Stats");
            Engine.RunFrames(30);
            var page = Object.FindObjectOfType<StatsMenuController>();
            Assert.Equal("MITCH", page.LastKilledByText.text);
            // "1-1" is zone 1, level 1, the level the run ended in.
            Assert.Equal("1-1", page.LastLevelText.text);
            Assert.Equal("1", page.DeathsText.text);
        }

        [Fact]
        public void CreditsLowerTheBlockerThenScrollToTheirEndFasterWhileAKeyIsHeld()
        {
            var text = new GameObject("Credits").AddComponent<Text>();
            text.gameObject.SetActive(false);
            text.rectTransform.sizeDelta = new Vector2(1200, 100);
            var credits = text.gameObject.AddComponent<CreditsScreen>();
            // One section title followed by one empty line, then one name. The expected text shows
            // the title in size and bold tags, the empty line as an extra newline, and a newline
            // after each entry.
            credits.CreditsText = new[]
            {
                new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.SectionTitle, Text = "PROGRAMMING", EmptyLines = 1 },
                new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.Name, Text = "A. Coder" },
            };
            credits.Blocker = new GameObject("Blocker").transform;
            credits.AsciiArt = new GameObject("Ascii").transform;
            credits.TimeToCompleteBlocker = 0.8f;
            credits.DelayAfterUnblocking = 0f;
            credits.TextScrollSpeed = 20f;
            var blocker = credits.Blocker.gameObject;
            text.gameObject.SetActive(true);
            Engine.RunFrames(1);
            Assert.Equal("<size=56><b>PROGRAMMING</b></size>\n\nA. Coder\n", text.text);
            // The scroll end is the text's preferred height plus 89 units, and the last check
            // expects the text to stop exactly there.
            float end = text.preferredHeight + 89f;

            Engine.RunSeconds(0.5f);
            Assert.InRange(blocker.transform.position.y, -16.9f, -8.3f);   // eight steps of 2.8, one each 0.1 s
            Engine.RunSeconds(0.5f);
            // By one second the blocker, timed at 0.8 s, has finished and been destroyed.
            Assert.True(blocker == null);
            float y = text.transform.localPosition.y;
            Engine.RunSeconds(1f);
            float slow = text.transform.localPosition.y - y;
            // At TextScrollSpeed 20, the text climbs about 20 units in one second with no key
            // held.
            Assert.Equal(20f, slow, 0);
            Assert.Equal(text.transform.localPosition.y, credits.AsciiArt.position.y, 3);   // the art scrolls with the text
            UnityEngine.Input.SetKey(KeyCode.Space, true);
            // end / 160 + 0.5 s is only enough time if holding Space raises the speed to 160,
            // eight times the base 20.
            Engine.RunSeconds(end / 160f + 0.5f);
            UnityEngine.Input.SetKey(KeyCode.Space, false);
            Assert.Equal(end, text.transform.localPosition.y, 3);          // stopped at the end
        }
    }
}
