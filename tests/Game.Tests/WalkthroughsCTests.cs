using RenlaDex.TrappyMine;
using UnityEngine;
using Xunit;
using static MiniGameScenes;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class WalkthroughsCTests : SceneTest
    {
        // The mine's shaft is ten columns wide: walking into its side stops the player on the surface instead of letting him
        // step off it and fall past the map (its depth digits then overrun).
        [Fact]
        public void TheMinesSideWallStopsThePlayerOnTheSurface()
        {
            UnityEngine.Random.InitState(1);
            BuildTrappyMine().gameObject.SetActive(true);
            for (int i = 0; i < 600 && Object.FindObjectOfType<MainMenu>() == null; i++) Engine.RunFrames(1);
            Engine.RunFrames(300);
            Press("TM_Jump", 120);
            var player = Object.FindObjectOfType<Player>();
            Assert.NotNull(player);

            UnityEngine.Input.SetAxis("TM_Horizontal", -1);
            Engine.RunFrames(240);
            UnityEngine.Input.SetAxis("TM_Horizontal", 0);
            Engine.RunFrames(30);
            Assert.InRange(player.transform.localPosition.x, 0f, 1f);
            Assert.Equal(0f, player.transform.localPosition.y, 2);
        }
    }
}
