// The cave zone's room scenes as the game's scenes would hold them, built from the real classes: LevelRooms' shells (the
// start room with the cave's merchant, CanyonMerchant) plus a train track piece (class G) and a fuse room (class F), rooms
// the cave generators keep out of the random layout. The rooms are kept unmirrored (NoFlip), as a mirrored room's side
// doorways would face out of it.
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
        // The start room holds the cave's (Burbs) merchant, by its east wall: no cave generator lays a room for him.
        SceneManager.SceneBuilders[Prefix + "Start"] = () => { var start = LevelRooms.BuildRoom("Start"); start.gameObject.AddComponent<NoFlip>(); CanyonMerchant.Build(start, MerchantItemSpawner.zoneNames.Burbs); };
        // The track piece and the fuse room lie away from the level until a generator lays them (the cave's do not): at the
        // origin they stood in the start room, the track's side walls 4 m from its middle (cutting off the merchant's
        // shop by the east wall) and the fuse room's solid bounds (pushing a body falling there through the floor).
        SceneManager.SceneBuilders[Prefix + "Track"] = () => LevelRooms.BuildRoom("Track", 8, 16, "SN", LevelNode1.NodeClass.G).transform.position = Vector3.down * 1000f;
        SceneManager.SceneBuilders[Prefix + "Fuse Room"] = () => LevelRooms.BuildRoom("Fuse Room", 8, 8, "S", LevelNode1.NodeClass.F).transform.position = Vector3.down * 1000f;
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
