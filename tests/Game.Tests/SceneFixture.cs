using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    // Each test starts from an empty scene, with its save folder in a fresh temporary directory.
    public abstract class SceneTest : IDisposable
    {
        protected readonly string DataPath;

        protected SceneTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Engine.Reset();
            HostAssets.Register();
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
