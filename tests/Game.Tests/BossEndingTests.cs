using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class BossEndingTests : SceneTest
    {
        // Level 13 from the start: behind the boss's door, the end room's button does nothing while its scientists live;
        // with them shot dead it ends the game, and the win is in the save on disk (which shows the menu's cartridge).
        [Fact]
        public void TheEndRoomsButtonSavesTheWinOnceItsScientistsAreDead()
        {
            LevelContentsTests.Run(13, "31");
            var end = Object.FindObjectOfType<TempEndGame>();
            var player = StrafeMan_Controller.playerComponent;
            Assert.True(BossEndRoom.StandBefore(GameObject.Find("EndButton")));
            Engine.RunFrames(15);
            Press("Interact", 2);
            Assert.Equal(0, STRAFESave.Load().TotalWins);
            foreach (var s in end.ScientistsToKill)
            {
                var hh = s.GetComponent<HealthHandler>();
                hh.sendDamage(player.gameObject, hh, "Bullet", 1000f);
            }
            Engine.RunFrames(2);
            Assert.True(BossEndRoom.StandBefore(GameObject.Find("EndButton")));
            Engine.RunFrames(15);
            Press("Interact", 2);
            Assert.Equal(1, STRAFESave.Load().TotalWins);
            Assert.Equal("Won", STRAFESave.Load().LastLevel);
        }

        // A scientist fallen out of the world (below y -100) counts as gone for the button too: with the others shot dead,
        // the press ends the game.
        [Fact]
        public void TheEndRoomsButtonEndsTheGameWithAScientistFallenOutOfTheWorld()
        {
            LevelContentsTests.Run(13, "31");
            var end = Object.FindObjectOfType<TempEndGame>();
            var player = StrafeMan_Controller.playerComponent;
            for (int i = 1; i < end.ScientistsToKill.Length; i++)
            {
                var hh = end.ScientistsToKill[i].GetComponent<HealthHandler>();
                hh.sendDamage(player.gameObject, hh, "Bullet", 1000f);
            }
            end.ScientistsToKill[0].transform.position = new Vector3(0f, -150f, 0f);
            Engine.RunFrames(2);
            Assert.False(end.ScientistsToKill[0].isDead);
            Assert.True(BossEndRoom.StandBefore(GameObject.Find("EndButton")));
            Engine.RunFrames(15);
            Press("Interact", 2);
            Assert.Equal(1, STRAFESave.Load().TotalWins);
        }
    }
}
