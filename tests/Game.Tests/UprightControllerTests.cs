using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UprightControllerTests : SceneTest
    {
        // A body on a character controller (the player's, as the shamblers' and other enemies'), walked into a wall and
        // turned there, walks on along it and keeps out of it: its capsule stays upright, so turning never grows its box
        // into the wall (a box that did let the body pass through the wall and fall out of the level).
        [Fact]
        public void ABodyTurnedAgainstAWallKeepsOutOfIt()
        {
            var player = EnemyTests.Player().GetComponent<StrafeMan_Controller>();   // at (0, 0, 10), facing +z
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(20f, 3f, 1f);
            wall.transform.position = new Vector3(0f, 1.5f, 12f);   // its face at z = 11.5
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(40);   // resting against it
            player.myCamera.SetRotation(new Vector2(0f, 45f));   // turned at the wall, still walking into it
            Engine.RunFrames(20);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(player.transform.position.x > 0.5f);   // it walked on along the wall
            Assert.InRange(player.transform.position.z, 11f, 11.5f - 0.39f);
        }
    }
}
