/*
 * Builds a scrap pickup by hand, then walks the test player into it and checks that its value
 * reaches the player's event handler in three counters and that the piece is gone afterwards.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests : SceneTest
    {
        // A scrap piece as its prefab holds it: a body, six models, its pickup trigger and sound.
        static Scrap ScrapAt(Vector3 at)
        {
            var go = new GameObject("Scrap");
            go.transform.position = at;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var scrap = go.AddComponent<Scrap>();
            scrap.ScrapModels = new GameObject[6];
            for (int i = 0; i < 6; i++) { scrap.ScrapModels[i] = new GameObject("Model" + i); scrap.ScrapModels[i].transform.SetParent(go.transform, false); }
            var trigger = new GameObject("PickUpTrigger");
            trigger.transform.SetParent(go.transform, false);
            var sphere = trigger.AddComponent<SphereCollider>();
            sphere.radius = 2f; sphere.isTrigger = true;
            scrap.pickUpTrigger = trigger.AddComponent<PlayerTrigger>();
            // With DestroySelf off, the trigger does not remove itself, so the disappearance
            // checked at the end must come from the pickup.
            scrap.pickUpTrigger.DestroySelf = false;
            scrap.sfx = new[] { AudioClip.Create("scrap", 441, 1, 44100, false) };
            return scrap;
        }

        [Fact]
        public void WalkingIntoScrapAddsItsValueToTheInventoryAndTheLevelTotal()
        {
            var player = DamageTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var scrap = ScrapAt(new Vector3(0f, 0.5f, 6f));
            Engine.RunFrames(5);
            // The count starting at zero shows that the later 75 comes from this one piece.
            Assert.Equal(0, events.GetItemCount.Send("Scrap"));

            // Ninety frames of forward input carry the player from the origin into the trigger
            // sphere of radius 2 around z = 6.
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(90);
            UnityEngine.Input.SetAxis("Vertical", 0f);

            Assert.Equal(75, events.GetItemCount.Send("Scrap"));
            Assert.Equal(75, events.ScrapGottenThisLevel.Get());
            Assert.Equal(75, events.TotalScrap.Get());
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(scrap == null);
        }
    }
}
