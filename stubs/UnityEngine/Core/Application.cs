// Stand-in for UnityEngine.Application (Unity engine): data paths from environment variables, quit and level loads.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        // UNITY_PERSISTENT_DATA_PATH points the save folder elsewhere (tests use a temporary one).
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-scripts");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Data") : path;
            }
        }
        public static bool isPlaying { get { return !Engine.EditMode; } }
        public static bool isEditor { get { return Engine.EditMode; } }
        /// <summary>
        /// Always reports a Linux platform, whatever system the host runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return Engine.EditMode ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only logs and sets Engine.QuitRequested, rather than ending the player as Unity does.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
        public static void LoadLevelAdditive(int index) { SceneManager.LoadScene(index, LoadSceneMode.Additive); }
        public static void LoadLevelAdditive(string name) { SceneManager.LoadScene(name, LoadSceneMode.Additive); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return SceneManager.LoadSceneAsync(index, LoadSceneMode.Additive); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive); }
    }
}
