// The hub's DOS terminal prefab ("UI/DOSSCreen") as the game's prefab holds it, built by the host from the game's classes:
// the start-up screen typing its lines, the command line and its commands, the zone menus and their entry animations,
// the image and video viewers and the connecting bar.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GUI_Objects;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FirstScene;

/// <summary>
/// Builds the hub's terminal on a given object: a canvas with its UI camera prefab, the
/// DOSScreenMenuController, and, under a Screen child, the start-up screen, the zone entry
/// animations, the zone menus, the image and video viewers and the connecting bar. The start-up
/// screen's lines come from Commands and LineCount, and each command's event is wired to a terminal
/// call by its index in Commands. Sub-screens are made by Menu, which leaves them off. Filled then
/// gives most of their still-empty references a child of the field's type and name, built by
/// Element. Filled keeps any reference set before it runs, so a zone menu's own arrays must be
/// assigned before it is called.
/// </summary>
public static class DosScreen
{
    // Typed command, its answer, and what it runs on the terminal (null: nothing). Commands 9-14 are the mini games that
    // unlock from the save's DOSUnlocks (InstallingNotice's packet order).
    public static readonly string[] Commands =
    {
        "SPEEDZONE", "STRAFEZONE", "MURDERZONE", "FAMILY", "TAPE", "LOGIN", "910727", "TELEPORT", "EXIT",
        "LUFTENSTEIN", "GUNGEON", "RADRATS", "TRAPPYMINE", "GOINGHOME", "JOBYHAWK",
    };
    public const int LineCount = 22;   // 0-12 shown, 13-18 the unlockable mini games, 19-20 shown, 21 the prompt

    public static void Build(GameObject go)
    {
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        Set(go.AddComponent<UICameraSetup>(), "UICameraPrefab", LevelRooms.Prefab("DOSScreenUICamera", c =>
        {
            c.AddComponent<Camera>();
            c.AddComponent<postVHSPro>();
            c.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
        }));
        var dos = go.AddComponent<DOSScreenMenuController>();
        dos.DeselectProxy = Child(go, "DeselectProxy");
        dos.FirstSelected = dos.DeselectProxy;
        // Each listed audio field is given the silent clip.
        foreach (var f in new[] { "prevSFX", "fwdSFX", "navSFX", "MurderzoneTransitionAudio", "SpeedzoneTransitionAudio", "StrafezoneTransitionAudio" })
            Set(dos, f, Silence);
        dos.group = Group("Menu");
        var screen = Child(go, "Screen");
        screen.AddComponent<RectTransform>();

        var menu = Menu<DOSMenuController>(screen, "StartUp");
        menu.multiplier = 10f;
        menu.startCursor = Ui<Text>(menu.gameObject, "StartCursor");
        menu.lines = Enumerable.Range(0, LineCount).Select(i =>
        {
            var line = Child(menu.gameObject, "Line" + i, new Vector3(0f, 300f - 38f * i, 0f));
            line.AddComponent<RectTransform>();
            line.AddComponent<Text>().text = i < Commands.Length ? Commands[i] : "C:\\>";
            line.AddComponent<Button>();
            line.SetActive(false);
            return new DOSMenuController.Lines { line = line, delayBeforeLine = 1f, enabled = i < 13 || i > 18 };
        }).ToArray();
        // CommandLine reads menu.lines for its directory listing, so it must run after the lines
        // are assigned.
        menu.commandLine = CommandLine(menu);
        // Only commands 0-8 start unlocked. LOGIN answers "ENTER PASSWORD:", 910727 answers
        // "ACCESS GRANTED", and every other command answers "RUNNING".
        menu.PossibleCommands = Commands.Select((c, i) => new DOSMenuController.Commands
        {
            InputString = c, Unlocked = i < 9, Event = new UnityEvent(),
            SuccessResponse = c == "LOGIN" ? "ENTER PASSWORD:" : c == "910727" ? "ACCESS GRANTED" : "RUNNING",
        }).ToArray();
        // Adds a persistent no-argument listener to the command at index i, so the indices below
        // must follow the order of Commands.
        Action<int, UnityAction> on = (i, call) => UnityEventTools.AddPersistentListener(menu.PossibleCommands[i].Event, call);
        on(0, dos.GoToSpeedZoneAnim); on(1, dos.GoToStrafeZoneAnim); on(2, dos.GoToMurderZoneAnim);
        // FAMILY and TAPE open the image and video viewers at index 0. Index 5 (LOGIN) gets no
        // listener, so its event stays empty and only its answer shows.
        UnityEventTools.AddIntPersistentListener(menu.PossibleCommands[3].Event, dos.GoToImage, 0);
        UnityEventTools.AddIntPersistentListener(menu.PossibleCommands[4].Event, dos.GoToVideo, 0);
        on(6, dos.AllowDebug); on(7, dos.UnlockTP); on(8, dos.ReturnToMainMenu);
        on(9, dos.GoToLuftenstein); on(10, dos.GoToGungeon); on(11, dos.GoToRatsMap);
        on(12, dos.GoToTrappyMine); on(13, dos.GoToGoingHome); on(14, dos.GoToJumpMap);
        Set(dos, "DOSMenuController", menu);

        var speedAnim = Menu<SpeedZoneAnimController>(screen, "SpeedZoneAnim");
        speedAnim.transitionTo = SpeedZoneAnimController.Trans.SpeedZone;
        Animator(speedAnim.gameObject);
        var strafeAnim = Menu<SpeedZoneAnimController>(screen, "StrafeZoneAnim");
        strafeAnim.transitionTo = SpeedZoneAnimController.Trans.StrafeZone;
        Animator(strafeAnim.gameObject);
        var murderAnim = Menu<MurderZoneAnimController>(screen, "MurderZoneAnim");
        var holder = MiniGameScenes.PrefabHolder("MurderZoneTransition prefab").gameObject;
        LevelGenManager.AddToWhiteList(holder);
        UnityEngine.Object.DontDestroyOnLoad(holder);
        murderAnim.Animation = Transition(Child(holder, "MurderZoneTransition"));
        Set(dos, "SpeedZoneEntryAnim", speedAnim);
        Set(dos, "StrafeZoneEntryAnim", strafeAnim);
        Set(dos, "MurderZoneEntryAnim", murderAnim);
        // Filled runs after Menu, and its walk stops at BaseMenuController, so DeselectProxy and
        // FirstSelected keep Menu's values. FirstSelected is then replaced with the enter header.
        dos.SpeedZoneController = Filled(Menu<SpeedZoneMenuController>(screen, "SpeedZone"));
        dos.SpeedZoneController.baseMenu = dos;
        dos.SpeedZoneController.FirstSelected = MenuPrefabs.Header(dos.SpeedZoneController.gameObject, "EnterSpeedzone", dos.SpeedZoneController.EnterSpeedzone).gameObject;
        // DailyZone.Menu assigns the board tabs, cells, class names and EXP bars before Filled
        // runs, so Filled skips them as already set.
        dos.StrafeZoneController = Filled(DailyZone.Menu(Menu<StrafeZoneMenuController>(screen, "StrafeZone")));
        dos.StrafeZoneController.baseMenu = dos;
        var murder = Filled(Menu<MurderZoneMenuController>(screen, "MurderZone"));
        murder.baseMenu = dos;
        MurderArena.Menu(murder);
        murder.FirstSelected = MenuPrefabs.Header(murder.gameObject, "EnterMurderzone", murder.EnterMurderzone).gameObject;
        Set(dos, "MurderZoneController", murder);

        var image = Filled(Menu<DOSImageController>(screen, "Image"));
        // Images are assigned after Filled because Element leaves Sprite arrays alone. The 19
        // sprites are 200 wide, with heights of 100 + 20*i, from 100 (i = 0) to 460 (i = 18).
        image.Images = Enumerable.Range(0, 19).Select(i => Sprite.Create(new Texture2D(200, 100 + 20 * i), new Rect(0, 0, 200, 100 + 20 * i), Vector2.zero)).ToArray();
        // MyImage is one of the Graphic fields Filled has just created, so its RectTransform
        // exists at this point.
        image.MyImageRect = image.MyImage.rectTransform;
        Set(dos, "ImageProcessor", image);
        var video = Filled(Menu<DOSVideoController>(screen, "Video"));
        // The clip holds 88200 samples per channel at 44100 Hz, which makes two seconds of stereo.
        video.Movies = new[] { new MovieTexture { name = "Tape", audioClip = AudioClip.Create("Tape", 88200, 2, 44100, false) } };
        video.Player = Child(video.gameObject, "Player").AddComponent<MeshRenderer>();
        video.Player.sharedMaterial = Mat("Movie");
        video.PlayerAudio = video.gameObject.AddComponent<AudioSource>();
        Set(dos, "VideoProcessor", video);
        var bar = Child(screen, "ConnectingBar");
        bar.SetActive(false);
        dos.ConnectingBar = Filled(bar.AddComponent<LoadingBar>());
        // The terminal is activated last, once every reference above is assigned.
        go.SetActive(true);
    }

    // The murder zone's transition prefab (an asset, under its own holder that no scene or level unload sweeps away): the
    // animation, whose end event goes on to the zone's menu.
    static GameObject Transition(GameObject a)
    {
        // The frame animator, the passthrough and the Unity Animator share one object. The only
        // state's one-second clip fires PassthroughFunction at its end.
        Animator(a);
        a.AddComponent<Passthrough>();
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        c.layers[0].stateMachine.AddState("Transition").motion = new AnimationClip { name = "MurderZoneTransition", length = 1f, events = new[] { new AnimationEvent { functionName = "PassthroughFunction", time = 1f } } };
        a.AddComponent<UnityEngine.Animator>().runtimeAnimatorController = c;
        return a;
    }

    // A sub-screen under Screen (the controllers look for the terminal two levels up), kept off until the terminal shows it.
    static T Menu<T>(GameObject screen, string name) where T : BaseMenuController
    {
        var go = Child(screen, name);
        go.AddComponent<RectTransform>();
        go.SetActive(false);
        var c = go.AddComponent<T>();
        c.DeselectProxy = Child(go, "DeselectProxy");
        c.FirstSelected = c.DeselectProxy;
        return c;
    }

    static T Ui<T>(GameObject parent, string name) where T : Component
    {
        var go = Child(parent, name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    static void Animator(GameObject go)
    {
        var a = go.AddComponent<NickAnimator>();
        // Four 8x8 frames at 12 FPS, not looping, make a run of one third of a second, drawn
        // through a RawImage.
        a.Images = Enumerable.Range(0, 4).Select(i => new Texture2D(8, 8)).ToArray();
        a.FPS = 12; a.Loop = false;
        go.AddComponent<RawImage>();
        a.useRawUI = true;
    }

    // The command line with its blinking cursor, the templates of the echoed command and its answer, and the directory
    // listing it reprints.
    static CommandLineText CommandLine(DOSMenuController menu)
    {
        var text = Ui<Text>(menu.gameObject, "CommandLine");
        var line = text.gameObject.AddComponent<CommandLineText>();
        line.controller = menu;
        line.letterSize = 18f;
        line.lettersPerSecond = 30f;
        line.typingSFX = new[] { Silence };
        line.cursor = Ui<Text>(text.gameObject, "Cursor").rectTransform;
        line.cursor.gameObject.AddComponent<TextBlink>().intervals = 0.5f;
        line.previousCommandLine = Ui<Text>(menu.gameObject, "PreviousCommand").gameObject;
        line.responseObj = Ui<Text>(menu.gameObject, "Response").gameObject;
        line.previousCommandLine.SetActive(false);
        line.responseObj.SetActive(false);
        line.dirInfo = new List<RectTransform> { MenuPrefabs.Header(menu.gameObject, "DirHeader", null).GetComponent<RectTransform>() };
        // The listing is a header plus the first five start-up lines, SPEEDZONE through TAPE.
        line.dirInfo.AddRange(menu.lines.Take(5).Select(l => l.line.GetComponent<RectTransform>()));
        return line;
    }

    // Gives each empty UI reference of a prefab's component an element of its own, as the prefab's data does.
    public static T Filled<T>(T c) where T : Component
    {
        // Walks from the concrete type upward and stops before MonoBehaviour or
        // BaseMenuController. DeclaredOnly visits each field once, at the level that declares it.
        for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(BaseMenuController); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips fields marked NonSerialized, non-public fields without SerializeField, and
                // fields that IsSet reports as set.
                if (f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || IsSet(f.GetValue(c))) continue;
                object v = Element(c.gameObject, f.FieldType, f.Name);
                // A null from Element leaves the field as it was.
                if (v != null) f.SetValue(c, v);
            }
        return c;
    }

    static bool IsSet(object v)
    {
        // A Unity object counts as set only if it passes Unity's null check, and an array only
        // when it is non-empty. Any other IList never counts as set, so list fields are always
        // offered a new value. Any other non-null value, boxed numbers included, counts as set.
        return v is UnityEngine.Object o ? o != null : v is Array a ? a.Length > 0 : v != null && !(v is System.Collections.IList);
    }

    static object Element(GameObject parent, Type type, string name)
    {
        // An array gets 15 elements, named after the field plus the index: a field "Rows" gives
        // children "Rows0" to "Rows14". If the element type has no builder, the first call returns
        // null and the whole field is left unset. Sprite and Texture2D arrays fall through to the
        // final null.
        if (type.IsArray && type.GetElementType() != typeof(Sprite) && type.GetElementType() != typeof(Texture2D))
        {
            var e = type.GetElementType();
            var arr = Array.CreateInstance(e, 15);
            for (int i = 0; i < arr.Length; i++) { var v = Element(parent, e, name + i); if (v == null) return null; arr.SetValue(v, i); }
            return arr;
        }
        // List fields of Header or Button become empty lists; lists of any other type get null and
        // are left.
        if (type == typeof(List<Header>)) return new List<Header>();
        if (type == typeof(List<Button>)) return new List<Button>();
        if (type == typeof(AudioClip)) return Silence;
        if (type == typeof(UnityEngine.Audio.AudioMixerGroup)) return Group("Menu");
        if (type == typeof(Header)) return MenuPrefabs.Header(parent, name, null);
        if (type == typeof(GameObject)) { var g = Child(parent, name); g.AddComponent<RectTransform>(); return g; }
        if (type == typeof(AudioSource)) return Child(parent, name).AddComponent<AudioSource>();
        if (type == typeof(RectTransform)) return Ui<RectTransform>(parent, name);
        // The scrollbar shows 5 visible items, with a size between 20 and 200 and a position that
        // runs from 100 down to -100.
        if (type == typeof(ScrollbarController)) { var s = Ui<ScrollbarController>(parent, name); s.visibleItems = 5; s.maximumSize = 200f; s.minimumSize = 20f; s.minimumPosition = 100f; s.maximumPosition = -100f; return s; }
        // Any Graphic subtype, and TranslationHook, gets its own UI child of that type.
        if (typeof(Graphic).IsAssignableFrom(type) || type == typeof(TranslationHook)) return UiOf(parent, name, type);
        return null;
    }

    static object UiOf(GameObject parent, string name, Type type)
    {
        var go = Child(parent, name);
        go.AddComponent<RectTransform>();
        // A TranslationHook first gets a Text with the Pixelmix font on the same object, then the
        // hook is added.
        if (type == typeof(TranslationHook)) go.AddComponent<Text>().font = OptionsPages.Pixelmix;
        return go.AddComponent(type);
    }
}
