// The cave zone's room scenes as the game's scenes would hold them, built from the real classes: LevelRooms' shells plus a
// train track piece (class G) and a fuse room (class F), rooms the cave generators keep out of the random layout. The
// rooms are kept unmirrored (NoFlip), as a mirrored room's side doorways would face out of it.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class CaveRooms
{
    static readonly string[] Passes = { "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room" };
    const string Prefix = "Cave ";
    public static int StartScene { get { return SceneManager.BuildScenes.IndexOf(Prefix + "Start"); } }
    public static int TrackScene { get { return SceneManager.BuildScenes.IndexOf(Prefix + "Track"); } }
    public static int FuseScene { get { return SceneManager.BuildScenes.IndexOf(Prefix + "Fuse Room"); } }

    public static void Register()
    {
        LevelRooms.Register();
        if (StartScene < 0)
            foreach (var r in new[] { "Start", "End" }.Concat(Passes).Concat(new[] { "Track", "Fuse Room" })) SceneManager.BuildScenes.Add(Prefix + r);
        foreach (var p in new[] { "Start", "End" }.Concat(Passes))
        {
            var pass = p;
            SceneManager.SceneBuilders[Prefix + p] = () => LevelRooms.BuildRoom(pass).gameObject.AddComponent<NoFlip>();
        }
        SceneManager.SceneBuilders[Prefix + "Track"] = () => LevelRooms.BuildRoom("Track", 8, 16, "SN", LevelNode1.NodeClass.G);
        SceneManager.SceneBuilders[Prefix + "Fuse Room"] = () => LevelRooms.BuildRoom("Fuse Room", 8, 8, "S", LevelNode1.NodeClass.F);
    }

    // The cave levels' generators draw from the start room's scene on: start, end, the passes, the track and the fuse room.
    public static T Setup<T>(LevelGenManager manager) where T : LevelGeoGenerator
    {
        Register();
        foreach (var geo in manager.GeoGenerator.OfType<LevelGeoGeneratorCave>())
        {
            geo.startingNode = StartScene;
            geo.endingNode = StartScene + 1;
            geo.roomIndexStart = StartScene + 2;
            geo.TotalRooms = Passes.Length + 2;
        }
        return manager.CurrentGeoGenerator as T;
    }
}
