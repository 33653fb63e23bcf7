using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // Issue 28's classes that no level placed, where their code points: the tutorial's credits station (ScrapLord with
    // CreditsZoneController).
    public class UnplacedEnemyTests : SceneTest
    {
        // The tutorial's credits station tops the player's scrap up to 200; the machine's middle button, looked at and
        // used, takes 125 scrap, lets out a 15-credit card at its drawer and ends the station's state.
        [Fact]
        public void TheTutorialsCreditsStationTurnsScrapIntoACreditCardAndMovesOn()
        {
            SceneManager.LoadScene(TutorialScene.Name);
            Engine.RunSeconds(4.5f);   // the intro movie, then the move station
            TutorialController.GoToNextState();
            Engine.RunSeconds(0.6f);   // the jump station
            TutorialController.GoToNextState();
            Engine.RunSeconds(0.6f);   // the credits station
            var player = StrafeMan_Controller.playerComponent;
            var station = GameObject.Find("CreditsStation");
            Assert.NotNull(station);
            Assert.Equal(200, player.myEventHandler.GetItemCount.Send("Scrap"));
            Press("Interact", 5);
            Assert.Equal(200, player.myEventHandler.GetItemCount.Send("Scrap"));   // 125 spent, topped up again
            Engine.RunSeconds(2.5f);   // the drawer opens, shows the scrap and closes on the card
            Assert.Equal(15, player.myEventHandler.GetItemCount.Send("Credit"));
            Engine.RunSeconds(1f);
            Assert.False(station.activeSelf);   // the tutorial went on to its outro
            Assert.True(TutorialController.IsPlayingMovie());
        }
    }
}
