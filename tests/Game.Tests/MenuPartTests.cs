using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.StartTests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuPartTests : SceneTest
    {
        // Level 1 from the start (seed 1), the shotgun taken in the hub and the player through the teleporter.
        static StrafeMan_Controller InLevelOne(LevelGenManager.RunMod? mod = null)
        {
            LevelContentsTests.Run(1, "1");
            if (mod != null) ModMachine.ModToSet.addMod(mod.Value);   // as the hub's mod machine sets it
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            player.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(5);
            return player;
        }

        // The teleporter stops the hub's track and arms the first-hit transition: level 1 is silent until the player's
        // first hit, which starts Icarus's track 1.
        [Fact]
        public void LevelOnesMusicStartsWithThePlayersFirstHit()
        {
            var player = InLevelOne();
            var music = MusicController.TheMusicController;
            Press("Reload", 60);
            Assert.False(music.PrimarySource.isPlaying);
            var enemy = Object.FindObjectsOfType<Enemy_Controller>().OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).First();
            LevelEnemyContents.StandBefore(enemy.gameObject);   // the start room's Mitch, whose walk is timed by the load
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(120);
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.True(music.PrimarySource.isPlaying);
            Assert.Equal("IcarusZone1", music.PrimarySource.clip.name);
        }

        // The prefabs that a placing test moved into a room are home before the level measures its sectors: no room's
        // sector reaches down to them, so the start room's camera lets out no grunt of the next room.
        [Fact]
        public void NoRoomsSectorReachesTheStartRoomSoTheNextRoomsGruntStaysIn()
        {
            InLevelOne();
            Engine.RunFrames(30);
            Assert.All(Object.FindObjectsOfType<SECTR_Sector>(), s => Assert.True(s.TotalBounds.min.y > -100f, s.name));
            Assert.Null(GameObject.Find("Mitch"));
        }

        // Going Home's player sleeps in its scene until the hand-over, so its HUD wakes with its health; the voice line
        // ahead of him shows its subtitle.
        [Fact]
        public void GoingHomesPlayerWakesWithItsHudAndItsVoiceLineIsSubtitled()
        {
            SettingsController.Subtitles = true;
            var player = HubConsoleTests.Hub();
            player.SetPosition(GameObject.Find("Flower").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Press("Interact", 10);
            player.SetPosition(GameObject.Find("FlowerBox").transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Press("Interact", 5 * 60);
            var home = StrafeMan_Controller.playerComponent;
            Assert.NotSame(player, home);
            Assert.Equal(100, home.HudGameObject.GetComponentInChildren<HudAnimator>().Life.Num);
            home.SetPosition(GameObject.Find("GHVoiceOver").transform.position);
            Engine.RunFrames(90);
            Assert.NotEmpty(SubtitlesController.TheSubtitlesController.MyText.text);
        }

        // With a win in the save, the cartridge below the play screen shows and the short game is on; picked, it turns
        // new game plus on (the short game off) and the save keeps the choice.
        [Fact]
        public void TheMainMenusCartridgeTurnsNewGamePlusOnOnceTheSaveHoldsAWin()
        {
            STRAFESave.GetCachedSave().TotalWins = 1;
            STRAFESave.SaveCachedSave();
            FirstScene.Load();
            Engine.RunFrames(400);
            var cartridge = Object.FindObjectOfType<NGP_Controller>();
            Assert.True(cartridge.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
            Assert.True(ModMachine.ModToSet == LevelGenManager.RunMod.ShortGame);
            Press(KeyCode.DownArrow, 30);   // the first press selects the play screen if nothing is
            Press(KeyCode.DownArrow, 30);
            Press("Submit", 30);
            Assert.True(ModMachine.ModToSet != LevelGenManager.RunMod.ShortGame);
            Assert.True(STRAFESave.GetCachedSave().NGP_Pref);
        }

        // A life lost in the standard mode (three lives from the teleporter): the quick save's reload shows the lives
        // left over its overlay, and the count stays.
        [Fact]
        public void ALostLifeShowsTheLivesLeftOverTheQuickRestart()
        {
            InLevelOne(LevelGenManager.RunMod.StandardFPS);
            Assert.Equal(3, LivesCounter.Lives);
            Engine.RunFrames(120);
            Press(KeyCode.F5, 10);   // the game's quick save key
            Assert.NotNull(STRAFESave.GetCachedSave().quickSave);
            LivesCounter.Lives = 2;   // as the stats screen's wipe leaves them after a death
            LivesCounter.LiveLost = true;
            vp_Timer.In(0f, MainMenuController.PerformQuickSaveLoad);   // in a frame, as that wipe calls it
            Engine.RunFrames(60);
            Assert.True(GameObject.Find("Lives2") != null);
            Assert.Null(GameObject.Find("Lives1"));
            Assert.False(LivesCounter.LiveLost);
            Assert.Equal(2, LivesCounter.Lives);
        }

        // A level's unload shows the loading bars with a tip for the zone; once the next level is built the bars go and,
        // past the tip's minimum time, the tip.
        [Fact]
        public void ALevelsUnloadShowsATipThatGoesOnceTheNextLevelIsBuilt()
        {
            var level = LevelContentsTests.Run(1, "1");
            level.UnloadLevel();   // as the level's exit does
            Engine.RunFrames(2);
            var tip = Object.FindObjectOfType<TipTextController>();
            Assert.NotEmpty(tip.GetComponent<Text>().text);
            Assert.Equal(tip.GetComponent<Text>().text.ToUpper(), tip.GetComponent<Text>().text);
            for (int i = 0; i < 3000 && level.isUnloading; i++) Engine.RunFrames(1);
            level.BuildNextLevel();
            for (int i = 0; i < 3000 && level.isGenerating; i++) Engine.RunFrames(1);
            Engine.RunSeconds(6f);
            Assert.Null(Object.FindObjectOfType<TipTextController>());
        }
    }
}
