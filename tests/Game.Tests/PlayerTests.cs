using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : SceneTest
    {
        static GameObject Floor(float y = 0f, float size = 200f)
        {
            var floor = new GameObject("Floor");
            var box = floor.AddComponent<BoxCollider>();
            box.size = new Vector3(size, 1f, size);
            floor.transform.position = new Vector3(0f, y - 0.5f, 0f);
            return floor;
        }

        [Fact]
        public void WalkingMovesThePlayerForwardByTheAxis()
        {
            Floor();
            var player = PlayerRig.Build(Vector3.zero);
            Engine.RunFrames(30);
            var start = player.transform.position;
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(60);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            var moved = player.transform.position - start;
            Assert.True(moved.z > 2f, "moved " + moved);
            Assert.Equal(0f, player.transform.position.y, 1);
        }
    }
}
