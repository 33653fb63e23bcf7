using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // Classes that no level places, tested where their code points: the tutorial's credits station (ScrapLord with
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

        // Pete's shambler (the zombie of his levels' spawn tasks, as Pete's entrance room holds its spots): it wanders
        // until Pete's machinegun goes off, whose sweep makes it hear him; it seeks him, swings on him, and his volleys
        // kill it (its death takes it off his shots' layer).
        [Fact]
        public void PetesShamblerHearsHisShotSeeksHimSwingsAndDies()
        {
            EnemyTests.Player();
            GameObject.Find("Floor").SetActive(false);
            LevelRooms.BuildRoom("Start");
            var pete = MiniGameScenes.BuildPizzaMan(new Vector3(0f, 0f, -3f));
            var go = Object.Instantiate(PeteShamblers.Shambler(), new Vector3(0f, 0.1f, 3f), Quaternion.Euler(0f, 180f, 0f));
            var shambler = go.GetComponent<Shambler_Controller>();
            Engine.RunFrames(40);
            Assert.True(go.GetComponent<Enemy_EventHandler>().Wander.Active);
            Assert.False(shambler.HasBeenAudioAggrod);

            pete.Events.AddItem.Try("Machinegun", 1);
            pete.Events.SetWeaponByName.Try("Machinegun");
            Engine.RunFrames(10);
            Press("Shoot", 20);   // the shot lands 0.2 s on
            Assert.True(shambler.HasBeenAudioAggrod);
            Assert.True(go.GetComponent<Enemy_EventHandler>().Seek.Active);
            for (int i = 0; i < 240 && pete.MyHealth.health >= 100f; i++) Engine.RunFrames(1);
            Assert.True(pete.MyHealth.health < 100f);   // its swing's third frame

            UnityEngine.Input.SetButton("Shoot", true);
            for (int i = 0; i < 240 && go.layer != 29; i++)
            {
                var to = go.transform.position - pete.transform.position;   // Pete's aim kept on it
                pete.myCamera.SetRotation(new Vector2(0f, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg), true, true);
                Engine.RunFrames(1);
            }
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.Equal(29, go.layer);
            Assert.False(go.GetComponent<Enemy_Path>().enabled);
        }
    }
}
