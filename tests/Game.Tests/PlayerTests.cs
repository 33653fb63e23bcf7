/*
 * Checks the basic movement of a player built by PlayerRig.Build on a flat box floor: walking,
 * jumping, and damage from falls. Each test lets frames settle, drives input axes or buttons, and
 * then asserts position, grounded state or health.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : SceneTest
    {
        /// <summary>
        /// The box is 1 thick and centred half a unit below y, so its top face lies exactly at y;
        /// with the default 0 the player built at the origin stands on it.
        /// </summary>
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
            // Sixty frames of full forward axis must carry the player more than 2 units along +z
            // without leaving the floor.
            Assert.True(moved.z > 2f, "moved " + moved);
            Assert.Equal(0f, player.transform.position.y, 1);
        }

        [Fact]
        public void JumpLeavesTheGroundAndLandsAgain()
        {
            Floor();
            var player = PlayerRig.Build(Vector3.zero);
            var motor = player.GetComponent<StrafeMan_Controller>();
            Engine.RunFrames(30);
            Assert.True(motor.Grounded);
            UnityEngine.Input.SetButton("Jump", true);
            Engine.RunFrames(10);
            UnityEngine.Input.SetButton("Jump", false);
            Assert.False(motor.Grounded);
            Assert.True(player.transform.position.y > 0.3f, "y " + player.transform.position.y);
            Engine.RunFrames(120);
            Assert.True(motor.Grounded, "y " + player.transform.position.y);
            Assert.Equal(0f, player.transform.position.y, 1);
        }

        [Fact]
        public void ALongFallHurtsAndAShortOneDoesNot()
        {
            Floor();
            // Starting 3 units up, the first landing must cost no health.
            var player = PlayerRig.Build(new Vector3(0f, 3f, 0f));
            var health = player.GetComponent<HealthHandler>();
            Engine.RunFrames(120);
            Assert.Equal(100f, health.health);
            // Dropped from 30 up, the landing must hurt, but by no more than 10, and be recorded
            // as Fall Damage.
            player.GetComponent<StrafeMan_Controller>().SetPosition(new Vector3(0f, 30f, 0f));
            Engine.RunFrames(240);
            Assert.True(health.health < 100f && health.health >= 90f, "health " + health.health);
            Assert.Equal("Fall Damage", health.lastDamage);
        }
    }
}
