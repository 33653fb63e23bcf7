/*
 * Tests the menus through simulated input: the main menu loaded by FirstScene and, for the pause
 * menu, a run started from it. StartRun waits 400 frames for the menu, submits Play, then waits
 * 400 frames and checks that the main menu controller is gone. Selected names whatever the menu
 * event system has selected, or null. The tests press keys or buttons for a number of frames, then
 * check the pause state, the time scale and the selection.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class MenuTests : SceneTest
    {
        static void StartRun()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press("Submit", 400);
            Assert.Null(MainMenuController.TheMainMenuController);
        }

        /// <summary>
        /// Null when nothing is selected, so a check on it fails plainly instead of throwing.
        /// </summary>
        static string Selected { get { var s = MenuManager.MenuManagerEventSystem.currentSelectedGameObject; return s != null ? s.name : null; } }

        [Fact]
        public void PauseOpensFreezesTimeNavigatesWithKeysAndCancelResumes()
        {
            StartRun();
            Press("Pause", 60);
            Assert.True(MenuManager.Instance.IsPaused());
            Assert.True(PauseMenuController.Paused);
            // Pausing stops time (scale 0), and the last resume sets it back to 1.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Options", Selected);
            Assert.Equal(0.75f, Object.FindObjectOfType<PauseAnimator>().pauseMenu.transform.localScale.y, 3);

            // From Options, Down moves to EndRun; Up returns to Options, and Submit opens the full
            // options menu, which is not counted as paused.
            Press(KeyCode.DownArrow, 5);
            Assert.Equal("EndRun", Selected);
            Press(KeyCode.UpArrow, 5);
            Press("Submit", 5);
            Assert.NotNull(Object.FindObjectOfType<FullOptionsMenuController>());
            Assert.False(MenuManager.Instance.IsPaused());
            // Cancel from the options goes back to the pause menu, still paused; a second Cancel
            // resumes.
            Press("Cancel", 5);
            Assert.True(MenuManager.Instance.IsPaused());

            Press("Cancel", 60);
            Assert.False(MenuManager.Instance.IsPaused());
            Assert.False(PauseMenuController.Paused);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void CancelWithThePopupUpClosesOnlyThePopup()
        {
            StartRun();
            Press("Pause", 60);
            // Down to EndRun and Submit raise its popup, whose default choice is No.
            Press(KeyCode.DownArrow, 5);
            Press("Submit", 5);
            Assert.True(PauseMenuController.PopupShown);
            Assert.Equal("No", Selected);

            // The first Cancel only closes the popup and the game stays paused; only the second
            // resumes.
            Press("Cancel", 60);
            Assert.False(PauseMenuController.PopupShown);
            Assert.False(Object.FindObjectOfType<PauseMenuController>().Popup.activeSelf);
            Assert.True(MenuManager.Instance.IsPaused());
            Press("Cancel", 60);
            Assert.False(MenuManager.Instance.IsPaused());
        }

        // The options lamp: a page entered plays its page turn and is left by Cancel back to its header.
        [Fact]
        public void OptionsLampOpensAPageAndCancelGoesBackToItsHeader()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.LeftArrow, 10);
            Press(KeyCode.LeftArrow, 10);
            Press("Submit", 60);
            MurderzoneDeathAndConnectorTests.Click("Video");
            Engine.RunFrames(10);
            Assert.Equal("VideoFirst", Selected);
            Press("Cancel", 30);
            Assert.Equal("Video", Selected);
        }

        [Fact]
        public void MainMenuNavFirstPressSelectsDefaultAndMissingNeighbourKeepsSelection()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            var menu = MainMenuController.TheMainMenuController;
            // Single checks that there is exactly one flickering lamp, inactive ones included.
            var lamp = menu.GetComponentsInChildren<SimpleFlicker>(true).Single();
            Press(KeyCode.LeftArrow);
            Press(KeyCode.LeftArrow);
            Assert.True(lamp.enabled);
            // Up has no neighbour from the lamp, so the selection stays there and its flicker
            // stays on.
            Press(KeyCode.UpArrow);
            Assert.True(lamp.enabled);
        }
    }
}
