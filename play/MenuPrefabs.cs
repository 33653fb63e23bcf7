// The UI prefabs of the Resources folder that MenuManager loads (pause, options, DOS, stats and end screens, event
// system), built by the host from the game's classes with the references the prefabs hold.
using System;
using System.Linq;
using GUI_Objects;
using UnityEngine;
using UnityEditor.Events;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static FirstScene;

public static class MenuPrefabs
{
    public static void Register()
    {
        Asset("UI/EventSystem", go => { go.AddComponent<EventSystem>(); go.AddComponent<StandaloneInputModule>(); });
        Asset("UI/PauseMenu", PauseMenu);
        Asset("UI/FullOptionsMenu", FullOptions);
        Asset("Controllers/Controllers", OptionsPages.Controllers);
        Asset("UI/DOSSCreen", DosScreen.Build);
        Asset("UI/StatsScreen", go => { EndScreens.StatsScreen(go, false); go.AddComponent<Canvas>(); UICamera(go); });
        Asset("UI/MurderzoneDeathScreen", go => EndScreens.MurderzoneEndScreen(Screen<MurderzoneEndScreenController>(go, "Continue", true)));   // saved active: its OnEnable on being copied sets Self, which the DOS screen reads
        Asset("UI/MurderzoneVictoryScreen", go => Screen<MurderzoneVictoryScreen>(go, "Continue").MyAnimator = Child(go, "Animator").AddComponent<NickAnimator>());
        Asset("UI/GH_Inventory", GHInventory);
        Asset("UI/Drawer Console", go => { });
        Asset("MouseScroller", go => { go.AddComponent<RectTransform>(); go.AddComponent<ScrollingSliders>(); });
    }

    // Named by its file, as Unity names a loaded asset: the level's unload spares "Controllers(Clone)" by that name.
    static void Asset(string path, Action<GameObject> build)
    {
        Resources.HostAssets[path] = () => LevelRooms.Prefab(path, go => { go.name = path.Substring(path.LastIndexOf('/') + 1); build(go); });
    }

    // A menu canvas: the canvas with the UI camera set up beside it, and the controller's selection proxy.
    static T Canvas<T>(GameObject go) where T : BaseMenuController
    {
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        UICamera(go);
        var controller = go.AddComponent<T>();
        controller.DeselectProxy = Child(go, "DeselectProxy");
        return controller;
    }

    static void UICamera(GameObject go)
    {
        Set(go.AddComponent<UICameraSetup>(), "UICameraPrefab", LevelRooms.Prefab("UI/UICamera", c => { c.AddComponent<Camera>(); c.AddComponent<postVHSPro>(); }));
    }

    // A screen: canvas, controller, first header; saved inactive unless MenuManager finds its controller among the
    // active children.
    static T Screen<T>(GameObject go, string first, bool active = false) where T : BaseMenuController
    {
        var c = Canvas<T>(go);
        c.FirstSelected = Header(go, first, null).gameObject;
        go.SetActive(active);
        return c;
    }

    // Going Home's inventory: its twelve item slots with their outlines, the chosen item's picture and description, and
    // the header that closes it.
    static void GHInventory(GameObject go)
    {
        var screen = Canvas<GHInventoryScreen>(go);
        screen.FirstSelected = Header(go, "Back", screen.ExitInventory).gameObject;
        screen.ItemImages = Enumerable.Range(0, 12).Select(i => Child(go, "Item" + i).AddComponent<Image>()).ToArray();
        screen.Outlines = Enumerable.Range(0, 12).Select(i => Child(go, "Outline" + i)).ToArray();
        screen.ItemDescription = Child(go, "ItemDescription").AddComponent<Text>();
        screen.BigImage = Child(go, "BigImage").AddComponent<Image>();
    }

    // A menu header: its text over its background, a button that submits it, and its hot key.
    public static Header Header(GameObject parent, string name, UnityAction onSubmit, KeyCode hotKey = KeyCode.None)
    {
        var go = Child(parent, name);
        go.AddComponent<RectTransform>();
        var text = Child(go, "Text").AddComponent<Text>();
        text.text = name;
        var background = Child(go, "Background").AddComponent<Image>();
        go.AddComponent<Button>();
        var h = go.AddComponent<Header>();
        Set(h, "ForegroundElement", text);
        Set(h, "BackgroundElement", background);
        Set(h, "SecondaryTextElement", new Text[0]);
        Set(h, "UntoggledColorForeground", Color.white);
        Set(h, "ToggledColorForeground", Color.black);
        Set(h, "UntoggledColorBackground", Color.clear);
        Set(h, "ToggledColorBackground", Color.white);
        h.HotKey = hotKey;
        h.OnSubmit = new UnityEngine.Events.UnityEvent();
        if (onSubmit != null) UnityEventTools.AddPersistentListener(h.OnSubmit, onSubmit);
        return h;
    }

    public static LoFiSlider Slider(GameObject parent, string name, UnityAction<float> changed)
    {
        var go = Child(parent, name);
        var s = go.AddComponent<LoFiSlider>();
        foreach (var f in new[] { "PositiveButton", "NegativeButton", "SliderBar" }) Set(s, f, Child(go, f).AddComponent<Text>());
        foreach (var f in new[] { "PositiveBackground", "NegativeBackground" }) Set(s, f, Child(go, f).AddComponent<Image>());
        var e = new LoFiSlider.SliderChangeEvent();
        UnityEventTools.AddPersistentListener(e, changed);
        Set(s, "OnSliderChange", e);
        return s;
    }

    // The pause menu: the animated background that grows the card, the headers (options, mute, end run,
    // quick restart, exit to menu, save and quit, each with its hot key), the volume, FOV and HUD sliders, and the
    // are-you-sure popup.
    static void PauseMenu(GameObject go)
    {
        var pause = Canvas<PauseMenuController>(go);
        var card = Child(go, "PauseMenuBase");
        var sliders = Child(card, "Sliders");
        var bg = Child(go, "Background");
        bg.AddComponent<MeshRenderer>().sharedMaterial = Mat("PauseBackground");
        var anim = bg.AddComponent<PauseAnimator>();
        anim.pauseMenu = card;
        anim.frames = Enumerable.Range(0, 8).Select(i => new Texture2D(8, 8) { name = "PauseFrame" + i }).ToArray();
        pause.background = anim;
        var options = Header(card, "Options", pause.FullOptionsSelect, KeyCode.O);
        var endRun = Header(card, "EndRun", pause.EndRunSelect, KeyCode.E);
        var quick = Header(card, "QuickRestart", pause.QuickRestartSelect, KeyCode.Q);
        var menu = Header(card, "ExitToMenu", pause.ExitToMenuSelect, KeyCode.X);
        var exit = Header(card, "SaveAndQuit", pause.SaveExitSelect);
        var mute = Header(card, "Mute", pause.MuteOptionSelect, KeyCode.M);
        Explicit(options, null, endRun); Explicit(endRun, options, quick);
        Explicit(quick, endRun, menu); Explicit(menu, quick, exit); Explicit(exit, menu, null);
        pause.FirstSelected = options.gameObject;
        pause.EndRunButton = endRun.GetComponent<Button>();
        pause.QuickRestartButton = quick.GetComponent<Button>();
        pause.ExitToMenuButton = menu.GetComponent<Button>();
        pause.QuickRestartHeader = quick;
        pause.QuickRestartText = quick.GetComponentInChildren<Text>(true);
        pause.EndRunHeader = endRun.gameObject; pause.QuickHeader = quick.gameObject;
        pause.ExitHeader = exit.gameObject; pause.MenuHeader = menu.gameObject;
        Set(pause, "MuteHeader", mute);
        Set(pause, "MusicSlider", Slider(sliders, "MusicSlider", pause.MusicSliderChange));
        Set(pause, "SFXSlider", Slider(sliders, "SFXSlider", pause.SFXSliderChange));
        Set(pause, "FOVSlider", Slider(sliders, "FOVSlider", pause.FOVSliderChange));
        Set(pause, "HUDSizeSlider", Slider(sliders, "HUDSizeSlider", pause.GunSizeSliderChange));
        var fov = Child(card, "FOVText");
        fov.AddComponent<Text>().font = OptionsPages.Pixelmix;
        Set(pause, "FOVHook", fov.AddComponent<TranslationHook>());
        var popup = Child(go, "Popup");
        var yes = Header(popup, "Yes", pause.PopupYes);
        var no = Header(popup, "No", pause.PopupNo);
        Explicit(yes, null, no); Explicit(no, yes, null);
        popup.SetActive(false);
        pause.Popup = popup;
        pause.NoHeader = no.gameObject;
        pause.inMenu = Snapshot("InMenu");
        pause.outMenu = Snapshot("OutMenu");
        pause.group = Group("Menu");
        pause.pausedBreath = Silence;
    }

    static void Explicit(Header h, Header up, Header down)
    {
        var b = h.GetComponent<Button>();
        b.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = up ? up.GetComponent<Button>() : null, selectOnDown = down ? down.GetComponent<Button>() : null };
    }

    // The full options menu: a header and a sub-menu for each of audio, controls, gameplay, video and stats.
    static void FullOptions(GameObject go)
    {
        var options = Canvas<FullOptionsMenuController>(go);
        var version = Child(go, "Version").AddComponent<Text>();
        options.VersionNumber = version;
        options.prevSFX = options.fwdSFX = options.navSFX = Silence;   // the page turns' sounds, played on entering a page
        options.group = Group("Menu");
        Header first = null;
        foreach (var part in new[] { "Audio", "Controls", "Gameplay", "Video", "Stats" })
        {
            var select = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), options, (part == "Controls" ? "Control" : part) + "OptionsSelect");
            var sub = part == "Gameplay" ? OptionsPages.Gameplay(go) : part == "Stats" ? OptionsPages.Stats(go) : part == "Audio" ? OptionsPages.Audio(go)
                : part == "Controls" ? OptionsPages.Controls(go) : (BaseMenuController)OptionsPages.Video(go);
            sub.DeselectProxy = Child(sub.gameObject, "DeselectProxy");
            sub.FirstSelected = Header(sub.gameObject, part + "First", null).gameObject;
            var h = Header(go, part, select);
            first = first ?? h;
            Set(options, part + "MenuController", sub);
            Set(options, part + "Header", h);
        }
        options.FirstSelected = first.gameObject;
    }
}
