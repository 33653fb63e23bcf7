// The bonus jump map as its scene ("Strafe Jump Map2") and the canyon exit that leads to it hold them, built from the real
// classes: the map's own player with the map's controller and HUD, the start point, two checkpoints, the fall zone, the
// end trigger and the items that come back on a restart; the canyon exit with its doors and stat screen.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static MiniGameScenes;

public static class JumpMap
{
    public const string Scene = "Strafe Jump Map2";
    public static readonly string[] Letters = { "LetterS", "LetterT", "LetterR", "LetterA", "LetterF", "LetterE", "LetterRegistered" };
    public static readonly Vector3 At = new Vector3(0f, 0f, 1000f);

    // The letters (held or not), the map's power-ups and the letters' HUD, as the player prefab holds them.
    public static void GiveLetters(GameObject player, int have)
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        foreach (var n in Letters.Concat(new[] { "Jetpack" }))
            if (inv.GetItemStatus(n) == null) inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = n, CanHave = 1, Have = n.StartsWith("Letter") ? have : 0 });
        inv.m_ItemStatusDictionary = null;                      // the inventory's lookup rebuilt with them
        var hud = player.GetComponent<StrafeMan_Controller>().HudGameObject;
        if (hud.GetComponentInChildren<StrafeLetters>(true) != null) return;
        var letters = Go("Letters", hud.transform).AddComponent<StrafeLetters>();
        letters.Letters = Letters.Select(n => Go(n, letters.transform).AddComponent<Image>()).ToArray();
        letters.CenterLetters = Letters.Select(n => Go(n + "Centre", letters.transform).AddComponent<Image>()).ToArray();
    }

    // The level player's parts for the trip: the white fade over his HUD and the transition prefab shown while the map loads.
    public static void GiveTripParts(StrafeMan_Controller player)
    {
        GiveLetters(player.gameObject, 1);
        player.JumpScreenTrans = Go("JumpScreenTrans", player.HudGameObject.transform).AddComponent<Image>();
        player.JumpScreenTrans.color = new Color(1f, 1f, 1f, 0f);
        player.JumpZoneTransition = PlayerRig.Placeholder("JumpZoneTransition", 0);
    }

    static GameObject Box(string name, Transform parent, Vector3 at, Vector3 size, bool trigger)
    {
        var g = Go(name, parent);
        g.transform.position = At + at;
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return g;
    }

    public static void Register()
    {
        if (!SceneManager.BuildScenes.Contains(Scene)) SceneManager.BuildScenes.Add(Scene);
        SceneManager.SceneBuilders[Scene] = Build;
        // The canyon's lighting preset holds its sun, the directional light the exit switches off as the map takes over.
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            foreach (var lighting in Object.FindObjectsOfType<LightingSceneAdjuster>())
                if (lighting.CanyonRenderSettings != null && lighting.CanyonRenderSettings.DirectionalLight == null)
                    lighting.CanyonRenderSettings.DirectionalLight = LevelRooms.Prefab("CanyonSun", g => g.AddComponent<Light>().type = LightType.Directional);
        };
    }

    // Root "JumpMap": a start platform with a checkpoint at its end, a second platform beyond a gap with the other checkpoint
    // and the end trigger, the fall zone under both; and the map's own player, asleep until the level's player hands over.
    static void Build()
    {
        var root = Go("JumpMap").transform;
        Go("Checkpoint Position #0", root).transform.position = At;
        Box("StartPlatform", root, new Vector3(0f, -0.5f, 5f), new Vector3(10f, 1f, 20f), false);
        Box("FarPlatform", root, new Vector3(0f, -0.5f, 40f), new Vector3(10f, 1f, 20f), false);
        var checkpoints = new[] { new Vector3(0f, 1f, 12f), new Vector3(0f, 1f, 35f) }.Select((p, i) =>
        {
            var c = Box("Checkpoint" + i, root, p, new Vector3(10f, 2f, 1f), true).AddComponent<Checkpoint>();
            c.CheckpointPosition = Go("Checkpoint Position #" + (i + 1), c.transform).transform;
            c.CheckpointPosition.position = At + p + new Vector3(0f, -1f, 1f);
            return c;
        }).ToArray();
        Box("FallZone", root, new Vector3(0f, -30f, 20f), new Vector3(200f, 10f, 200f), true).AddComponent<ReturnToCheckpoint>();
        var end = Box("EndTrigger", root, new Vector3(0f, 1f, 45f), new Vector3(10f, 2f, 1f), true).AddComponent<PlayerTrigger>();
        var items = Enumerable.Range(0, 11).Select(i => Box(i == 0 ? "BazookaPickUp" : "Item" + i, root, new Vector3(3f, 0.5f, 2f + i), Vector3.one * 0.3f, true)).ToArray();
        // Items 1-7 are the map's letters, S to the registered mark, which the end asks for.
        foreach (var (letter, i) in Letters.Select((l, i) => (l, i)))
        {
            var pickup = items[i + 1].AddComponent<InventoryItem>();
            pickup.ItemName = letter; pickup.Quantity = 1; pickup.usingIcarusRail = false; pickup.allowDescription = false;
        }

        var prefab = ScenePlayer("StrafePlasmaGun", "Ammo", null);
        GiveLetters(prefab, 0);
        prefab.SetActive(false);
        var me = Object.Instantiate(prefab, root);
        me.name = "StrafeMan_jumpmap";
        me.transform.position = At;
        var player = me.GetComponent<StrafeMan_Controller>();
        player.AllowPause = false;                                 // the map has its own pause menu
        var ui = Go("JumpMapUI", me.transform);
        var map = ui.AddComponent<JumpMapController>();
        map.JumpMapStrafeman = player;
        map.AllCheckpoints = checkpoints;
        map.EndTrigger = end;
        map.ItemsToRespawn = items;
        map.CheckpointSFX = map.WinSFX = map.Loop = Clip("JumpMapSfx");
        map.TeleportSFX = new[] { Clip("Teleport") };
        map.SFXMixer = FirstScene.Group("SFX");
        map.TransitionEffect = Go("Transition", ui.transform).AddComponent<Image>();
        map.AttemptsText = Go("Attempts", ui.transform).AddComponent<Text>();
        map.TimerText = Go("Timer", ui.transform).AddComponent<Text>();
        map.ProgressBar = Go("Progress", ui.transform).AddComponent<RectTransform>();
        map.PauseScreen = Go("PauseScreen", ui.transform);
        map.PauseScreen.SetActive(false);
        map.Blur = me.GetComponentInChildren<vp_FPCamera>(true).gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        map.Blur.enabled = false;
        map.CenterOptions = Enumerable.Range(0, 3).Select(i => Go("Option" + i, map.PauseScreen.transform).AddComponent<Outline>()).ToArray();
        map.EndTimer = Go("EndTimer", ui.transform).AddComponent<Text>();
        map.AttemptsNumber = Go("AttemptsNumber", ui.transform).AddComponent<Text>();
        map.MainTrophy = Go("Trophy", ui.transform).AddComponent<Image>();
        map.MainTrophy.gameObject.SetActive(false);
        map.Trophies = Sprites(3);
        for (int i = 0; i < 3; i++) map.Trophies[i].name = new[] { "Bronze", "Silver", "Gold" }[i];
        map.TimeTexts = Go("TimeTexts", ui.transform); map.AttemptsEndTexts = Go("AttemptsEndTexts", ui.transform); map.TimesEndTexts = Go("TimesEndTexts", ui.transform);
        foreach (var g in new[] { map.TimeTexts, map.AttemptsEndTexts, map.TimesEndTexts }) g.SetActive(false);
        map.AmbienceSource = ui.AddComponent<AudioSource>();
        map.MusicSource = ui.AddComponent<AudioSource>();
    }

    // The canyon's exit area (CanyonLoader): its loading trigger, the entrance door with its own trigger and animator, the
    // exit door and the level's stat screen with its par times.
    public static CanyonLoader CanyonExit(Vector3 at)
    {
        var go = Go("CanyonExit");
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
        go.AddComponent<PlayerTrigger>();
        var loader = go.AddComponent<CanyonLoader>();
        loader.EntranceDoor = Go("EntranceDoor", go.transform);
        loader.EntranceDoor.AddComponent<PlayerTrigger>();
        loader.EntranceDoor.AddComponent<Animator>();
        loader.ExitDoor = Go("ExitDoor", go.transform);
        loader.ExitDoor.AddComponent<Animator>();
        loader.Screen = ExitPieces.StatScreen(null);   // the exit area's stat screen as the Icarus exit's, its texts and face, kept off
        loader.Screen.enabled = false;
        loader.Screen.ParTimes = new[] { "90", "90", "90" };
        go.SetActive(true);
        return loader;
    }

    // The same exit area as a canyon end room's prefab holds it: in the room, the entrance door's trigger inside the room's
    // doorway, the trailer's spawn adjuster, and the exit door's button, whose press the scene sends to the loader ("Button1").
    public static CanyonLoader CanyonExit(Transform room)
    {
        var loader = CanyonExit(new Vector3(0f, 1f, 2f));
        loader.transform.SetParent(room, false);
        loader.Screen.transform.SetParent(room, false);
        loader.EntranceDoor.transform.localPosition = new Vector3(0f, 0f, -6f);
        var door = loader.EntranceDoor.AddComponent<BoxCollider>();
        door.isTrigger = true;
        door.size = new Vector3(4f, 2f, 1f);
        loader.gameObject.AddComponent<ExitTrailerSpawnAdjuster>();
        loader.PressedSFX = Clip("ButtonPress");
        Button("ExitButton", Vector3.zero, loader.transform).AddComponent<StrafeButton>().OnPressedEvent.AddListener(() => loader.gameObject.SendMessage("Button1"));
        return loader;
    }
}
