/*
 * Drives the Trappy Mine minigame through the test engine, using simulated Input buttons and axes
 * and Engine.RunFrames to advance time. StartGame seeds Unity's random generator, builds and
 * activates the mine, waits for its main menu, presses jump, and returns once the game
 * controller's static Instance exists. Each test then plays through inputs and reads the
 * controller's counters, its private fields through Get, and scene objects found by type.
 * WaitForGameOverScene lets the tests that end a run check how it ended and start a new one from
 * that screen.
 */
using RenlaDex.TrappyMine;
using UnityEngine;
using Xunit;
using static MiniGameScenes;
using TMGame = RenlaDex.TrappyMine.GameController;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Input = UnityEngine.Input;
    using Object = UnityEngine.Object;

    public class TrappyMineTests : SceneTest
    {
        /// <summary>
        /// Polls in batches of 60 frames, up to 90 batches, and stops as soon as a GameOver exists.
        /// It then always runs 10 more frames before looking the object up again, so it returns
        /// null if none appeared in that window.
        /// </summary>
        static GameOver WaitForGameOverScene()
        {
            for (int i = 0; i < 90 && Object.FindObjectOfType<GameOver>() == null; i++) Engine.RunFrames(60);
            Engine.RunFrames(10);
            return Object.FindObjectOfType<GameOver>();
        }

        // Powers the mine on, waits through the intro to the menu and jumps to start a game.
        static RenlaDex.TrappyMine.TrappyMine StartGame(int seed)
        {
            // Seeding Unity's shared generator before the build makes any UnityEngine.Random draws
            // during the build repeat for a given seed; the tests pass 1 or 2.
            UnityEngine.Random.InitState(seed);
            var tm = BuildTrappyMine();
            tm.gameObject.SetActive(true);
            // Waits up to 600 frames for the main menu. The Intro is asserted gone right after, so
            // reaching the menu must also mean the intro has been removed.
            for (int i = 0; i < 600 && Object.FindObjectOfType<MainMenu>() == null; i++) Engine.RunFrames(1);
            Assert.Null(Object.FindObjectOfType<Intro>());
            Engine.RunFrames(300);
            // After 300 more frames on the menu, a TM_Jump press starts the game. The loop below
            // then waits up to 300 frames for the controller's Instance, plus 5 frames.
            Press("TM_Jump", 0);
            for (int i = 0; i < 300 && TMGame.Instance == null; i++) Engine.RunFrames(1);
            Engine.RunFrames(5);
            Assert.NotNull(TMGame.Instance);
            Assert.Null(Object.FindObjectOfType<MainMenu>());
            return tm;
        }

        [Fact]
        public void DiggingDownCollectsLootAndBlastsTilesUntilTheRunEndsOnTheGameOverScreen()
        {
            // Plays a whole run: digging down, throwing a bomb, the game-over screen, and a
            // restart.
            var tm = StartGame(1);
            var game = TMGame.Instance;
            var player = Object.FindObjectOfType<Player>();
            float startY = player.transform.localPosition.y;

            // Holding DigDown while pressing the pickaxe 30 times, 9 frames apart, must drop the
            // player more than 10 units, break at least 10 blocks and collect some coal.
            Input.SetButton("TM_DigDown", true);
            for (int i = 0; i < 30; i++) { Press("TM_Pickaxe", 0); Engine.RunFrames(9); }
            Input.SetButton("TM_DigDown", false);
            Assert.True(player.transform.localPosition.y < startY - 10);
            Assert.True(game.BlocksDestroyed >= 10);
            Assert.True(game.CoalCount > 0);
            // The controller's private score field must match the mine's CurrentScore, and each
            // coal is worth at least 10 points of it: 3 coal requires a score of at least 30.
            Assert.Equal(Get<int>(game, "score"), tm.CurrentScore);
            Assert.True(tm.CurrentScore >= game.CoalCount * 10);
            // currentTime stays below 30 plus 10 per broken block; with 12 blocks broken, it must
            // be below 150.
            Assert.True(Get<float>(game, "currentTime") < 30f + 10f * game.BlocksDestroyed);

            // A bomb thrown beside the player blasts the tiles round it, and the player with them.
            Input.SetAxis("TM_Horizontal", 1); Engine.RunFrames(1); Input.SetAxis("TM_Horizontal", 0);
            // Within 120 frames the blast must break at least five tiles more than this count.
            int blocks = game.BlocksDestroyed;
            Press("TM_Bomb", 0);
            Engine.RunFrames(120);
            Assert.True(game.BlocksDestroyed > blocks + 4);

            var over = WaitForGameOverScene();
            Assert.NotNull(over);
            // The player caught in his own blast ends the run as Exploded, and the renderer shows
            // exactly the exploded-text sprite. Because this run's score is the best so far, it
            // also becomes the high score.
            Assert.Equal(GameOverType.Exploded, Get<GameOverType>(over, "gameOverType"));
            Assert.Same(Get<Sprite>(over, "explodedTextSprite"), Get<SpriteRenderer>(over, "gameOverTypeRenderer").sprite);
            Assert.Equal(tm.CurrentScore, tm.HighScore);

            // Any action button starts a new run from the game-over screen.
            Engine.RunFrames(300);
            // The pickaxe press comes after 300 frames on the game-over screen; 5 frames later the
            // screen is gone and the controller is no longer game over.
            Press("TM_Pickaxe", 0);
            Engine.RunFrames(5);
            Assert.Null(Object.FindObjectOfType<GameOver>());
            Assert.False(TMGame.Instance.IsGameOver);
        }

        // A block struck again within its 0.1 s break (a pickaxe blow, then a bomb's blast) breaks once: one block counted
        // for the game-over stats.
        [Fact]
        public void ABlockStruckAgainAsItBreaksCountsOnce()
        {
            StartGame(1);
            var game = TMGame.Instance;
            // Takes the lowest Dirt tile that has a map.
            Tile dirt = null;
            foreach (var t in Object.FindObjectsOfType<BasicTile>())
                if (t.name.StartsWith("Dirt") && t.map != null && (dirt == null || t.transform.position.y < dirt.transform.position.y)) dirt = t;
            Assert.NotNull(dirt);
            int blocks = game.BlocksDestroyed;

            // The pickaxe blow of 1 must break the dirt, since Damage returns true. The explosion
            // of 10 lands during that break, and 30 frames later the count has risen by exactly
            // one.
            Assert.True(dirt.Damage(1, DamageType.Pickaxe));
            dirt.Damage(10, DamageType.Explosion);
            Engine.RunFrames(30);
            Assert.Equal(blocks + 1, game.BlocksDestroyed);

            // An explosive crate lit by a blow still blows at once when struck again after its break, before its fuse.
            ExplodingTile crate = null;
            // Keeps the last ExplosiveCrate found that has a map.
            foreach (var t in Object.FindObjectsOfType<ExplodingTile>())
                if (t.name.StartsWith("ExplosiveCrate") && t.map != null) crate = t;
            Assert.NotNull(crate);
            // The crate is still active 20 frames after the first blow. This means its removal
            // within 20 frames of the second blow comes from that blow and not from the fuse.
            crate.Damage(1, DamageType.Pickaxe);
            Engine.RunFrames(20);
            Assert.True(crate.gameObject.activeInHierarchy);
            crate.Damage(1, DamageType.Pickaxe);
            Engine.RunFrames(20);
            Assert.True(crate == null || !crate.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheGameboyPowersTheMineOnFreezesThePlayerAndGivesHimBackWhenTheBatteryDies()
        {
            // The LevelGen object is inactive, so the LevelGenManager added to it becomes the
            // static singleton without Unity calling its Awake first.
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            var level = new GameObject("LevelGen");
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            GiveDescriptionText(player);
            var gameboy = BuildGameboy(player.transform, 20f);

            // The timeline runs at 60 frames a second. The screen is still off at 4 s and on by 6
            // s, with all of the player's input switched off; by 11 s the mine's menu exists.
            Engine.RunFrames(4 * 60);
            Assert.False(gameboy.gameScreen.activeSelf);
            Engine.RunFrames(2 * 60);
            Assert.True(gameboy.gameScreen.activeSelf);
            Assert.False(player.myInput.enabled);
            Assert.False(player.myInput.AllowGameplayInput);
            Engine.RunFrames(5 * 60);
            Assert.NotNull(Object.FindObjectOfType<MainMenu>());

            // At 27 s the screen is off again and input is back. By 30 s the screen object is
            // destroyed, a DudGameboy clone exists, and the level manager has counted one secret.
            Engine.RunFrames(16 * 60);
            Assert.False(gameboy.gameScreen.activeSelf);
            Assert.True(player.myInput.enabled && player.myInput.AllowGameplayInput);
            Engine.RunFrames(3 * 60);
            Assert.True(gameboy.gameScreen == null);
            Assert.NotNull(GameObject.Find("DudGameboy(Clone)"));
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel);
        }

        [Fact]
        public void IdlingAfterTheFirstDigLetsTheScreenScrollPastThePlayer()
        {
            // A single dig press turns on AutoScroll. With no further input, the scroll overtakes
            // the player and the run ends as OutOfBounds.
            StartGame(2);
            var game = TMGame.Instance;
            Input.SetButton("TM_DigDown", true);
            Press("TM_Pickaxe", 0);
            Input.SetButton("TM_DigDown", false);
            Engine.RunFrames(10);
            Assert.True(AutoScroll.Instance.enabled);

            var over = WaitForGameOverScene();
            Assert.NotNull(over);
            Assert.Equal(GameOverType.OutOfBounds, Get<GameOverType>(over, "gameOverType"));
        }

        [Fact]
        public void ReachingTheMineScoreMarksTheMineCompleted()
        {
            var tm = StartGame(1);
            // The cached save's flag is cleared first, so the asserts see AddScore set it. A score
            // of 10 stays below TRAPPYMINESCORE; adding TRAPPYMINESCORE on top reaches it, which
            // leaves the high score at TRAPPYMINESCORE + 10.
            STRAFESave.GetCachedSave().trappyCompleted = false;
            TMGame.AddScore(10);
            Assert.False(STRAFESave.GetCachedSave().trappyCompleted);
            TMGame.AddScore(StrafeMan_Controller.TRAPPYMINESCORE);
            Assert.True(STRAFESave.GetCachedSave().trappyCompleted);
            Assert.Equal(StrafeMan_Controller.TRAPPYMINESCORE + 10, tm.HighScore);
        }

        // The mine's shaft is ten columns wide: walking into its side stops the player on the surface instead of letting him
        // step off it and fall past the map (its depth digits then overrun).
        [Fact]
        public void TheMinesSideWallStopsThePlayerOnTheSurface()
        {
            StartGame(1);
            Engine.RunFrames(60);
            var player = Object.FindObjectOfType<Player>();
            Assert.NotNull(player);

            // The player holds left for 240 frames and then rests for 30. His x must end between 0
            // and 1, and his y must still be 0 to two decimals.
            Input.SetAxis("TM_Horizontal", -1);
            Engine.RunFrames(240);
            Input.SetAxis("TM_Horizontal", 0);
            Engine.RunFrames(30);
            Assert.InRange(player.transform.localPosition.x, 0f, 1f);
            Assert.Equal(0f, player.transform.localPosition.y, 2);
        }
    }
}
