// Going Home's props as its scene holds them, built by the host from the real classes: its lighting, the manager's music player (its
// low-pass filter muffling the club behind the door) and view blur, ambience beds and rain; ahead of the player an ambience zone and a
// music trigger, the radio whose press queues its song, and the garbage bin whose discards empty the inventory and
// open the club's door (the voice line before it makes it usable).
using UnityEngine;
using UnityEngine.Events;

public static class GoingHomeProps
{
    // at: the player's spot; the props lie ahead of him (+z), past the photo and the voice line.
    public static void Build(GameObject root, GameObject player, GoingHome gh, Vector3 at)
    {
        player.name = "StrafeMan_GH";   // the name the ambience zones know the player by
        var music = MiniGameScenes.Go("GHMusic", root.transform);
        gh.MusicPlayer = music.AddComponent<AudioSource>();
        gh.Blur = player.GetComponentInChildren<vp_FPCamera>(true).gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();   // the view's blur
        gh.Blur.enabled = false;                                                                                                             // under the inventory
        var filter = music.AddComponent<AudioLowPassFilter>();
        filter.cutoffFrequency = 800f;
        var beds = MiniGameScenes.Go("GHAmbienceBeds", root.transform);
        gh.Ambience = new AudioSource[3];
        for (int i = 0; i < 3; i++) { gh.Ambience[i] = beds.AddComponent<AudioSource>(); gh.Ambience[i].volume = 0.5f; }
        gh.Rain = beds.AddComponent<AudioSource>();

        // The scene's look (night sky, ambient colours, fog), held over its first 10 s and given back as it unloads.
        var look = MiniGameScenes.Go("GHLighting", root.transform).AddComponent<SetLightingGH>();
        look.GH_Skybox = new Material(Shader.Find("Standard")) { name = "GH_Skybox" };
        look.Sky = new Color(0.1f, 0.12f, 0.25f); look.Equator = new Color(0.08f, 0.08f, 0.15f); look.Ground = new Color(0.05f, 0.05f, 0.05f);
        look.Fog = new Color(0.1f, 0.1f, 0.2f); look.Density = 0.02f;

        // Walked into: the beds fade to new levels and the rain comes up; the zone's first child (its editor marker) goes.
        var zone = Trigger("GHAmbienceZone", root, at + new Vector3(0f, 1f, 4f)).AddComponent<GHAmbience>();
        zone.Ambience1Change = 0.1f; zone.Ambience2Change = 1f; zone.Ambience3Change = -1f; zone.WeatherChange = 0.8f;
        // Walked into: its song is queued on the music player, and the trigger goes.
        Trigger("GHMusicTrigger", root, at + new Vector3(0f, 1f, 6f)).AddComponent<GHMusicTrigger>().Music = Clip("GH_Song_Walk");

        // The radio: its name shows near it; pressed, it forces its own song trigger (off the path) into the queue.
        var song = MiniGameScenes.Go("RadioSong", root.transform);
        song.transform.position = at + new Vector3(3f, 0f, 30f);
        song.AddComponent<GHMusicTrigger>().Music = Clip("GH_Song_Radio");
        var radio = MiniGameScenes.Button("Radio", at + new Vector3(1.2f, 1.75f, 8.3f), root.transform);
        MiniGameScenes.Go("Name", radio.transform).AddComponent<UnityEngine.UI.Text>();
        var press = radio.AddComponent<GHInteractive>();
        press.FloatingNameKey = "GH_Radio";
        press.OnPressedEvent = new UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(press.OnPressedEvent, song.GetComponent<GHMusicTrigger>().ForceTrigger);

        // The bin: looked at with items, Interact throws the first away (its model shows in the bin, a line plays); once
        // the inventory is empty the club's door opens and its music comes unmuffled.
        var bin = MiniGameScenes.Button("GarbageBin", at + new Vector3(0f, 1.75f, 9f), root.transform);
        var g = bin.AddComponent<GHGarbageBin>();
        g.BerryBowl = Model(bin, "BerryBowl"); g.Champagne = Model(bin, "Champagne"); g.Chocolate = Model(bin, "Chocolate");
        g.Crystal = Model(bin, "Crystal"); g.Flowers = Model(bin, "Flowers"); g.Shell = Model(bin, "Shell"); g.Napkin = Model(bin, "Napkin");
        g.ActionString = "GH_Discard_Action"; g.DiscardString = "GH_Discarded";
        g.DiscardVO = new System.Collections.Generic.List<GHGarbageBin.Discard>
        {
            new GHGarbageBin.Discard { VO = Clip("GH_VO_Discard1"), Subtitle = "GH_Sub_Discard1" },
            new GHGarbageBin.Discard { VO = Clip("GH_VO_Discard2"), Subtitle = "GH_Sub_Discard2" },
        };
        g.DiscardSFX = new[] { Clip("GH_BinThud") };
        g.ClubFilter = filter;
        // The voice line before the bin (walked into) makes it usable.
        var line = Trigger("GHVoiceOverBin", root, at + new Vector3(0f, 1f, 7.5f));
        line.AddComponent<AudioSource>();
        var vo = line.AddComponent<GoingHomeVO>();
        vo.VoiceOver = AudioClip.Create("GH_VO_Bin", 44100, 1, 44100, false);
        vo.Subtitle = "GH_Sub_Bin";
        vo.AddItemToInventory = string.Empty;
        vo.SetBinUsable = g;
        var door = MiniGameScenes.Go("ClubDoor", root.transform);
        door.transform.position = at + new Vector3(0f, 1.5f, 11f);
        door.SetActive(false);   // its tween is made as it wakes, from the values set here
        door.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 0.2f);
        g.Door = door.AddComponent<DG.Tweening.DOTweenAnimation>();
        g.Door.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
        g.Door.endValueV3 = door.transform.localPosition + Vector3.up * 3f; g.Door.duration = 1f; g.Door.autoPlay = false; g.Door.autoKill = false;
        door.SetActive(true);
    }

    static GameObject Trigger(string name, GameObject root, Vector3 position)
    {
        var go = MiniGameScenes.Go(name, root.transform);
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(6f, 2f, 1f);
        MiniGameScenes.Go("Marker", go.transform);
        return go;
    }

    static GameObject Model(GameObject bin, string name)
    {
        var go = MiniGameScenes.Go(name, bin.transform);
        go.SetActive(false);
        return go;
    }

    static AudioClip Clip(string name) { return AudioClip.Create(name, 2 * 44100, 1, 44100, false); }
}
