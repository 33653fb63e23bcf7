// The game scene's parts for the speed, murder and STRAFE zones, as the game's scenes and prefabs would hold them, built
// from the real classes: the hub's bounds, the speed zone's load-in point in its level's start room, the speed zone room.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FirstScene;

public static class ModeScenes
{
    // The hub (menu room and terminal) kept through unloads: a box around the main menu's room.
    public static GameObject Hub()
    {
        var hub = GameObject.Find("Hub");
        if (hub != null) return hub;
        hub = new GameObject("Hub");
        hub.transform.position = new Vector3(0f, 200f, 0f);
        var box = hub.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 20f, 40f);
        return hub;
    }

    // Adds the zones' parts to the game scene as the start builds it (call after FirstScene.Register).
    public static void Register()
    {
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () => { game(); Hub(); };
        // The speed zone levels' start room holds the point the player is put at once the level is built.
        LevelRooms.Furnishings["Start"] = room =>
        {
            if (LevelGenManager.CurrentLevel < 14 || LevelGenManager.CurrentLevel > 17) return;
            var point = Child(room.gameObject, "SpeedZoneLoadIn", new Vector3(0f, 1f, -3f));
            point.AddComponent<SpeedZoneLoadIn>();
        };
    }
}
