using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTubeTests : SceneTest
    {
        // The tube a quick save's load puts in a level's start room (here leaning 8 degrees, as in the canyon's), the player
        // stood in it as the load does: it holds him while it opens, then gives him back control, still standing in it.
        [Fact]
        public void TheLoadingInTubeHoldsThePlayerThenReleasesHimStandingInIt()
        {
            var player = PlayerRig.Build(new Vector3(0f, 20f, 0f));
            PlayerHud.Add(player);
            var gen = new GameObject("LevelGen");
            gen.SetActive(false);
            LevelGenManager.TheLevelGenManager = gen.AddComponent<LevelGenManager>();
            var tube = ((GameObject)Object.Instantiate(Resources.Load("Save Tube/save_tube_loading_in"))).GetComponent<SaveTubeController>();
            tube.transform.rotation = Quaternion.Euler(352.263f, 0f, 0f);
            Engine.RunFrames(5);
            tube.SpawnAtPosition();
            var man = player.GetComponent<StrafeMan_Controller>();
            Engine.RunFrames(30);
            Assert.False(man.enabled);   // held
            Engine.RunFrames(240);
            Assert.True(man.enabled);
            Assert.True(Vector3.Distance(player.transform.position, tube.TubeCenter.transform.position) < 0.1f, player.transform.position.ToString());
        }
    }
}
