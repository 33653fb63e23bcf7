// The tutorial scene's parts as its scene holds them, built from the real classes: the movie screen, the subtitle line,
// the centre text, the tutorial controller with its states, the move station with its checkpoints and the end menu; and
// the scene "Tutorial" that the main menu's book loads, laid out from them.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MiniGameScenes;
using T = TutorialController;

public static class TutorialScene
{
    public const string Name = "Tutorial";

    public static void Register()
    {
        SceneManager.SceneBuilders[Name] = Build;
    }

    // The tutorial scene: its floor and player, the screens, and its states - the intro movie, the move station (walk
    // through its two checkpoints), the jump station, the credits station (scrap turned into credits), the outro movie with the end menu over it.
    static void Build()
    {
        var floor = Go("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        Walls("Wall", Vector3.zero, 80f, null);
        var player = PlayerRig.Build(Vector3.zero);
        PlayerHud.Add(player);
        FirstScene.WeaponCamera(player);
        var vhs = Go("VHSEffectCamera");   // the pause screen's pixel effect over a movie
        vhs.AddComponent<Camera>();
        vhs.AddComponent<Pixelize>();
        GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
        Screens(Line("0001", 0.5f, 2f, false), Line("0002", 0f, 3f), Line("0003", 0f, 2f, false), Line("0004", 0f, 2f, false), Line("0005", 0f, 2f, false),
            Line("0006", 0f, 2f, false), Line("0007", 0f, 2f, false), Line("0008", 0f, 2f, false), Line("0009", 0f, 2f, false), Line("0010", 0f, 2f, false),
            Line("0011", 0f, 2f, false), Line("0012", 0f, 2f, false), Line("0013", 0f, 2f, false));   // 12: the credits station's completion

        var move = Station("MoveStation", Vector3.zero);
        MoveStation(move, new Vector3(0f, 1f, 4f), new Vector3(0f, 1f, 8f));
        var moving = State(move);
        moving.Audio = AudioClip.Create("MoveVoice", 44100 * 3, 1, 44100, false);
        moving.SubtitleNumber = 1;
        moving.TimeDelayToEndState = 0.5f;
        var jump = Station("JumpStation", new Vector3(20f, 0f, 0f));
        jump.AddComponent<JumpZoneController>();
        var jumping = State(jump, look: false);
        jumping.AllowJump = true;
        jumping.TimeDelayToEndState = 0.5f;
        var crediting = State(CreditsStation.Build(new Vector3(-20f, 0f, 0f)), move: false);   // play/CreditsStation.cs
        crediting.AllowUse = true;
        crediting.TimeDelayToEndState = 3f;   // the drawer opens, shows the scrap and closes on the card first
        var menu = EndMenu(new Vector3(0f, 0f, -10f));
        Controller(0, menu.gameObject, 2f, MovieState(Movie("TutorialIntro", 4f), 1f), moving, jumping, crediting, MovieState(Movie("TutorialOutro", 4f), 0f, 2))
            .gameObject.SetActive(true);
    }

    // A movie asset: its texture with a sound track of the given length.
    public static CrossPlatformMovie Movie(string name, float seconds)
    {
        return new CrossPlatformMovie { movieTexture = new MovieTexture { name = name, audioClip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) } };
    }

    // A station's state: its object, the player's place on it, what he may do, and no timed objects.
    public static T.TutorialStateData State(GameObject station, bool move = true, bool look = true)
    {
        var none = new T.ObjectTimePair[0];
        return new T.TutorialStateData { ToActivate = station, PlayerPosition = station != null ? station.transform : null, AllowMovement = move, AllowLook = look, DelayedObjectActivations = none, ObjectsToActivateEarly = none, ObjectToDisableTemporarily = none };
    }

    public static T.TutorialStateData MovieState(CrossPlatformMovie movie, float fadeOut, int subtitle = 0)
    {
        var s = State(null);
        s.IsMovie = true; s.Movie = movie; s.StartFadeOutTime = fadeOut; s.SubtitleNumber = subtitle;
        return s;
    }

    public static GameObject Station(string name, Vector3 at)
    {
        var g = Go(name);
        g.SetActive(false);
        g.transform.position = at;
        return g;
    }

    // The screen the movies play on (active at the start, as the first state is the intro), the subtitle line with its
    // queue, and the centre text the stations write to.
    public static void Screens(params TutorialSubtitles.Subtitles[] subtitles)
    {
        var screen = Go("MoviePlayer");
        var movies = screen.AddComponent<TutorialMovieController>();
        var renderer = Go("MovieScreen", screen.transform).AddComponent<MeshRenderer>();
        renderer.gameObject.SetActive(false);
        var material = screen.AddComponent<CrossPlatformMovieMaterial>();
        material.movieTextureMaterial = new Material(Shader.Find("Standard")) { name = "Movie" };
        Set(movies, "MovieAudio", screen.AddComponent<AudioSource>());
        Set(movies, "MovieRenderer", renderer);
        Set(movies, "MovieRendererMaterial", material);

        var subs = Go("Subtitles").AddComponent<TutorialSubtitles>();
        Go("Text", subs.transform).AddComponent<Text>();
        subs.MySubtitles = subtitles;

        var centre = Go("CenterText");
        centre.AddComponent<RectTransform>();
        centre.SetActive(false);
        var template = Go("Line", centre.transform).AddComponent<Text>();
        Go("Strike", template.transform).AddComponent<Image>();
        Set(centre.AddComponent<CenterTextController>(), "LineTemplate", template);
        centre.SetActive(true);
    }

    public static TutorialSubtitles.Subtitles Line(string key, float start, float onScreen, bool trigger = true)
    {
        return new TutorialSubtitles.Subtitles { Key = key, StartTime = start, TimeOnScreen = onScreen, RequiresTrigger = trigger };
    }

    // The tutorial controller with its voice source, states and end menu; asleep until the caller wakes it.
    public static T Controller(int startingState, GameObject endMenu, float endMenuDelay, params T.TutorialStateData[] states)
    {
        var go = Go("Tutorial");
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        var t = go.AddComponent<T>();
        t.foodDispenser = Go("FoodDispenser").AddComponent<FoodDispenser>();
        t.foodDispenser.enabled = false;
        Set(t, "StateData", states);
        Set(t, "StartingState", startingState);
        Set(t, "EndMenu", endMenu);
        Set(t, "TimeToEnableEndMenu", endMenuDelay);
        return t;
    }

    // The move station: its checkpoints in a row ahead of the player (each a trigger with its lit and unlit look), the
    // station's sounds.
    public static MoveZoneController MoveStation(GameObject station, params Vector3[] checkpoints)
    {
        var parent = Go("Checkpoints", station.transform);
        foreach (var (p, i) in checkpoints.Select((p, i) => (p, i)))
        {
            var c = Go("Checkpoint" + i, parent.transform);
            c.transform.position = p;
            var box = c.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6f, 3f, 1f);
            var m = c.AddComponent<MoveZoneCheckpoint>();
            Set(m, "Active", Go("Lit", c.transform));
            Set(m, "Inactive", Go("Unlit", c.transform));
        }
        var zone = station.AddComponent<MoveZoneController>();
        Set(zone, "CheckpointParent", parent.transform);
        Set(zone, "CompletionClip", Clip("MoveDone"));
        zone.crossedSound = zone.finalSound = Clip("Crossed");
        zone.group = FirstScene.Group("SFX");
        return zone;
    }

    // The end menu over the last movie: the movie and UI cameras, the continue point, and its three entries.
    public static EndTutorialMenuController EndMenu(Vector3 continueAt)
    {
        var go = Go("EndTutorialMenu");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        var menu = go.AddComponent<EndTutorialMenuController>();
        menu.DeselectProxy = Go("DeselectProxy", go.transform);
        menu.FirstSelected = MenuPrefabs.Header(go, "PlayStrafe", menu.OnPlayStrafe).gameObject;
        MenuPrefabs.Header(go, "ContinueTraining", menu.OnContinueTraining);
        MenuPrefabs.Header(go, "ExitToMainMenu", menu.OnExitToMainMenu);
        Set(menu, "MovieCamera", Go("MovieCamera").AddComponent<Camera>());
        Set(menu, "UICamera", Go("UICamera").AddComponent<Camera>());
        menu.ContinuePosition = Go("ContinuePosition").transform;
        menu.ContinuePosition.position = continueAt;
        menu.MoviePlayer = GameObject.Find("MoviePlayer");
        menu.UIElements = go;
        return menu;
    }
}
