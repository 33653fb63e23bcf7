using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelZoneTests : SceneTest
    {
        // The boss level loads only its start and end room scenes and lays them as the level, the start lifted high.
        [Fact]
        public void BossGeneratorLaysTheStartRoomAboveTheEndRoom()
        {
            var manager = LevelHost.NewManager("1234", 12, geoType: typeof(BossGenerator));
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var geo = manager.CurrentGeoGenerator;
            Assert.Equal(new[] { "Start", "End" }, geo.PlacedNodes[0].Select(n => n.name));
            Assert.Equal(Vector3.up * 300, geo.StartNode.transform.position);
            Assert.Equal(2, Object.FindObjectsOfType<LevelNode1>().Length);
        }

        // The game started with -seed: once its level generator starts, the level is seeded from the command line.
        [Fact]
        public void StartWithSeedArgumentSeedsTheLevel()
        {
            var dll = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Play.dll");
            var info = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + dll + "\" -seed 1234")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
            using (var game = System.Diagnostics.Process.Start(info))
            {
                game.StandardInput.Write("frames 600\nquit\n");
                game.StandardInput.Close();
                var output = game.StandardOutput.ReadToEnd();
                Assert.True(game.WaitForExit(60000));
                Assert.Contains("1234 Current seed", output);
                Assert.Contains("level 1 generating, seed 1234", output);
            }
        }
    }
}
