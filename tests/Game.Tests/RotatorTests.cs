/*
 * Checks that an active Rotator turns its object about the up axis by speed degrees per second and
 * stops when made inactive.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RotatorTests : SceneTest
    {
        [Fact]
        public void ActiveRotatorTurnsAboutUpBySpeedPerSecond()
        {
            var go = new GameObject("Fan");
            var rotator = go.AddComponent<Rotator>();
            rotator.isActive = true;
            rotator.speed = 90f;

            Engine.RunFrames(60);

            // After 60 frames, which come to one second here, the object has turned 90 degrees.
            Assert.Equal(90f, go.transform.eulerAngles.y, 1);
            rotator.isActive = false;
            Engine.RunFrames(30);
            Assert.Equal(90f, go.transform.eulerAngles.y, 1);
        }
    }
}
