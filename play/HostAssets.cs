// The Resources prefabs that the game's shared code loads by path, built by the host from the real classes
// (Unity would load them from the project's Resources folders, which hold art this project doesn't have).
using UnityEngine;

public static class HostAssets
{
    public static void Register()
    {
        Resources.HostAssets["Audio/Strafe_UtilAudio"] = () => LevelRooms.Prefab("Strafe_UtilAudio", go =>
        {
            go.AddComponent<AudioSource>().playOnAwake = false;
            go.AddComponent<AudioPoolable>().PooledSource = go.GetComponent<AudioSource>();
        });
        Resources.HostAssets["QuickRestart"] = () => LevelRooms.Prefab("QuickRestart", go => go.AddComponent<QuickRestartController>());
    }
}
