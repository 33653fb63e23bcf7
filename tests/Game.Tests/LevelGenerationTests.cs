using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class LevelGenerationTests : SceneTest
    {
        readonly ITestOutputHelper output;
        public LevelGenerationTests(ITestOutputHelper output) { this.output = output; }

        // The player the level's code reads: its controller and event handler (the rig itself is not needed here).
        static StrafeMan_Controller Player()
        {
            var go = new GameObject("Player");
            go.SetActive(false);
            var handler = go.AddComponent<vp_FPPlayerEventHandler>();
            var player = go.AddComponent<StrafeMan_Controller>();
            player.myEventHandler = handler;
            StrafeMan_Controller.OriginalStrafeman = player;
            StrafeMan_Controller.playerComponent = player;
            return player;
        }

        static LevelGenManager NewManager(string seed, int level = 1)
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            Player();
            var manager = LevelRooms.BuildGenerator(seed, level);
            Engine.RunFrames(1);
            return manager;
        }

        static void RunWhile(Func<bool> busy, int frames = 2000)
        {
            for (int i = 0; i < frames && busy(); i++) Engine.RunFrames(1);
            Assert.False(busy(), "still busy after " + frames + " frames");
        }

        [Fact]
        public void SeededLevelLaysAChainOfRoomsFromStartToEnd()
        {
            var manager = NewManager("1234");
            manager.GenerateLevel();
            RunWhile(() => manager.isGenerating);
            var geo = manager.CurrentGeoGenerator;
            var main = geo.PlacedNodes[0];
            output.WriteLine(string.Join(", ", main.Select(n => n.name + " " + n.transform.position)));
            Assert.Same(geo.StartNode, main[0]);
            Assert.Same(geo.EndNode, main[main.Count - 1]);
        }
    }
}
