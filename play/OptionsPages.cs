// The full options menu's pages as the prefab holds them, built by the host from the game's classes: gameplay (the HUD size
// and voice sliders, the screen shake, crosshair and pickup rows with their translated status texts, the language ticks),
// audio, controls (with the key binding cells), video and stats; and the Controllers asset the settings load at start.
using GUI_Objects;
using UnityEditor.Events;
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FirstScene;

public static class OptionsPages
{
    public static readonly string[] Languages = { "English", "Francais", "Portugues", "Deutsch", "Espanol", "Russkiy" };

    public static readonly Font Pixelmix = new Font("pixelmix_micro"), Motorola = new Font("MotorolaScreentype");

    // The scene's translator with the fonts that stand in for the two pixel fonts in each language.
    public static EasyTranslation Translator()
    {
        var t = new GameObject("EasyTranslation").AddComponent<EasyTranslation>();
        t.RussianFontReplacement = new Font("pixel_cyrillic");
        for (int i = 0; i < Languages.Length; i++)
        {
            t.PixelmixReplacements[i] = i == 0 ? Pixelmix : new Font("pixelmix_micro_" + Languages[i]);
            t.MotorolaReplacements[i] = i == 0 ? Motorola : new Font("MotorolaScreentype_" + Languages[i]);
        }
        return t;
    }

    // Under the options canvas: page / rows / row / element, as deep as the sliders look for the canvas.
    public static GameplaySubMenuController Gameplay(GameObject canvas)
    {
        var go = Child(canvas, "GameplayMenu");
        go.AddComponent<RectTransform>();
        var page = go.AddComponent<GameplaySubMenuController>();
        var row = Child(Child(Child(go, "Page"), "Rows"), "Row");
        Set(page, "HUDSizeSlider", MenuPrefabs.Slider(row, "HUDSizeSlider", page.HUDSizeSliderChange));
        Set(page, "GenderSlider", MenuPrefabs.Slider(row, "GenderSlider", page.GenderSliderChange));
        foreach (var (name, select, text) in new[] { ("ScreenShake", "ScreenShakeOptionSelect", "ScreenShakeStatusText"),
            ("Crosshair", "CrosshairColorOptionSelect", "CrosshairColorText"), ("PickupSwitch", "PickupSwitchSelect", "PickupSwitchText") })
        {
            MenuPrefabs.Header(row, name, (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), page, select));
            var status = Child(row, name + "Status").AddComponent<Text>();
            status.font = Pixelmix;
            status.gameObject.AddComponent<TranslationHook>();
            Set(page, text, status);
        }
        page.LanguageBlips = new Text[Languages.Length];
        for (int i = 0; i < Languages.Length; i++)
        {
            var h = MenuPrefabs.Header(row, Languages[i], null);
            UnityEventTools.AddIntPersistentListener(h.OnSubmit, page.ChangeLanguage, i);
            page.LanguageBlips[i] = Child(h.gameObject, "Blip").AddComponent<Text>();
        }
        page.LanguageText = Child(row, "LanguageName").AddComponent<Text>();
        page.MaleSliderVoices = new[] { Silence };
        page.FemaleSliderVoices = new[] { Silence };
        return page;
    }

    // The stats page: the save's totals, its last run and that run's items, each a text (or icon) the page fills on opening.
    public static StatsMenuController Stats(GameObject canvas)
    {
        var go = Child(canvas, "StatsMenu");
        go.AddComponent<RectTransform>();
        var page = go.AddComponent<StatsMenuController>();
        foreach (var f in typeof(StatsMenuController).GetFields())
            if (f.FieldType == typeof(Text)) f.SetValue(page, Child(go, f.Name).AddComponent<Text>());
        page.Items = new Image[6];
        for (int i = 0; i < page.Items.Length; i++) page.Items[i] = Child(go, "Item" + i).AddComponent<Image>();
        return page;
    }

    // Resources "Controllers/Controllers": the audio controller, its mixer groups exposing their levels at 0 dB, and the
    // video controller.
    public static void Controllers(GameObject go)
    {
        var audio = go.AddComponent<AudioControllerStrafe>();
        var mixer = new AudioMixer { name = "Master" };
        foreach (var level in new[] { "MusicVolume", "SFXVolume", "MainMenuVolume", "InMenuVolume", "SoundVolume" }) mixer.SetFloat(level, 0f);
        audio.MusicMixer = new AudioMixerGroup { name = "Music", audioMixer = mixer };
        audio.SFXMixer = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
        audio.MainMenuMixer = new AudioMixerGroup { name = "MainMenu", audioMixer = mixer };
        audio.InMenuMixer = new AudioMixerGroup { name = "InMenu", audioMixer = mixer };
        audio.LegacySFXMixer = new AudioMixerGroup { name = "Sound", audioMixer = mixer };
        go.AddComponent<VideoController>();
    }

    // A page under the options canvas, saved inactive: page / rows / row, the row holding its elements.
    static GameObject Page<T>(GameObject canvas, string name, out T page) where T : BaseMenuController
    {
        var go = Child(canvas, name);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        page = go.AddComponent<T>();
        return Child(Child(Child(go, "Page"), "Rows"), "Row");
    }

    // A row's header that calls the page's method, and its translated status text set into the page's field.
    static Header Row(GameObject row, BaseMenuController page, string name, string method, string statusField)
    {
        var h = MenuPrefabs.Header(row, name, (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), page, method));
        if (statusField != null) Set(page, statusField, Status(row, name + "Status"));
        return h;
    }

    static Text Status(GameObject row, string name)
    {
        var status = Child(row, name).AddComponent<Text>();
        status.font = Pixelmix;
        status.gameObject.AddComponent<TranslationHook>();
        return status;
    }

    public static AudioSubMenuController Audio(GameObject canvas)
    {
        AudioSubMenuController page;
        var row = Page(canvas, "AudioMenu", out page);
        Set(page, "MusicSlider", MenuPrefabs.Slider(row, "MusicVolumeSlider", page.MusicSliderChange));
        Set(page, "SFXSlider", MenuPrefabs.Slider(row, "SFXVolumeSlider", page.SFXSliderChange));
        Row(row, page, "MuteAll", "MuteOptionSelect", "MuteOffOnText");
        Row(row, page, "MuteSFX", "MuteSFXOptionSelect", "MuteSFXOffOnText");
        Row(row, page, "MuteMusic", "MuteMusicOptionSelect", "MuteMusicOffOnText");
        Row(row, page, "Subtitles", "SubtitlesOptionSelect", "SubtitleOffOnText");
        return page;
    }

    // The key binding grid's rows: the default key of each cell (RevertKeybinds' order), its action and the action's pole;
    // src gives some actions by id: the hints' keys, 0 jump, 1 reload, 2 shoot, 3 alt fire, 4 action (src/DescriptionTextController.cs:205-210),
    // and KeybindingCell's move axes 14 and 15.
    static readonly (string key, int action, Rewired.Pole pole)[] Cells = {
        ("W", 15, Rewired.Pole.Positive), ("S", 15, Rewired.Pole.Negative), ("A", 14, Rewired.Pole.Negative), ("D", 14, Rewired.Pole.Positive),
        ("Space", 0, 0), ("E", 4, 0), ("R", 1, 0), ("Q", 9, 0), ("WheelUp", 17, Rewired.Pole.Positive), ("WheelDown", 17, Rewired.Pole.Negative),
        ("Mouse0", 2, 0), ("Mouse1", 3, 0), ("Tab", 10, 0), ("Z", 11, 0), ("Return", 12, 0), ("LeftShift", 13, 0), ("F", 16, 0) };
    static readonly (int id, string name)[] Actions = { (0, "Jump"), (1, "Reload"), (2, "Shoot"), (3, "Secondary"), (4, "Interact"), (14, "Horizontal"), (15, "Vertical") };

    // The input configuration that the Rewired input manager's prefab holds: the named actions and player 0's default
    // keyboard and mouse maps, each cell's key on its action; maps that a save holds (loaded as first asked for) stay.
    public static void InputConfiguration()
    {
        foreach (var a in Actions) if (Rewired.ReInput.mapping.GetAction(a.name) == null) Rewired.ReInput.mapping.Actions.Add(new Rewired.InputAction(a.id, a.name));
        var maps = Rewired.ReInput.players.GetPlayer(0).controllers.maps;
        var keyboard = maps.GetMap(Rewired.ControllerType.Keyboard, 0, 0, 0);
        var mouse = maps.GetMap(Rewired.ControllerType.Mouse, 0, 0, 0);
        if (System.Array.Exists(Cells, c => keyboard.GetElementMapsWithAction(c.action).Length + mouse.GetElementMapsWithAction(c.action).Length > 0)) return;
        foreach (var c in Cells)
            if (c.key.StartsWith("Wheel")) mouse.CreateElementMap(new Rewired.ElementAssignment(2, c.pole == 0 ? Rewired.AxisRange.Positive : Rewired.AxisRange.Negative, c.action, c.pole));
            else if (c.key.StartsWith("Mouse")) mouse.CreateElementMap(new Rewired.ElementAssignment(3 + c.key[5] - '0', c.action, c.pole));
            else keyboard.CreateElementMap(c.action, c.pole, (KeyCode)System.Enum.Parse(typeof(KeyCode), c.key), Rewired.ModifierKeyFlags.None);
    }

    public static ControlsSubMenuController Controls(GameObject canvas)
    {
        ControlsSubMenuController page;
        var row = Page(canvas, "ControlsMenu", out page);
        Set(page, "SensitivitySlider", MenuPrefabs.Slider(row, "SensitivitySlider", page.SensitivitySliderChange));
        Set(page, "SensitivitySliderY", MenuPrefabs.Slider(row, "SensitivitySliderY", page.SensitivitySliderChangeY));
        Row(row, page, "Invert", "InvertOptionSelect", "InvertOffOnText");
        Row(row, page, "ControlsType", "ControlInputOptionSelect", "ControlsOption");
        Row(row, page, "AutoAim", "AutoAimChange", "AutoAimText");
        var left = MenuPrefabs.Header(row, "LayoutLeft", null);
        UnityEventTools.AddIntPersistentListener(left.OnSubmit, page.ControlSchemeOptionSelect, -1);
        var right = MenuPrefabs.Header(row, "LayoutRight", null);
        UnityEventTools.AddIntPersistentListener(right.OnSubmit, page.ControlSchemeOptionSelect, 1);
        Set(page, "LeftArrow", left);
        Set(page, "RightArrow", right);
        Set(page, "ControllerLayoutText", Status(row, "LayoutStatus").GetComponent<TranslationHook>());
        Set(page, "ControlSettingOptions", new System.Collections.Generic.List<string> { "0591", "0592", "0593" });
        Set(page, "AutoAimOptions", new System.Collections.Generic.List<string> { "0034", "0594", "0595" });
        Set(page, "ControllerLayoutOptions", new System.Collections.Generic.List<string> { "0596", "0597", "0598", "0599" });
        Set(page, "ControllerLayoutSprites", new System.Collections.Generic.List<Sprite>());
        // The controller picture's labels, one hook a button, and each layout's keys for them.
        var scheme = Child(row, "ControlScheme");
        Set(page, "ControlScheme", scheme.AddComponent<Image>());
        var schemes = new System.Collections.Generic.List<ControlsSubMenuController.Schemes>();
        for (int l = 0; l < 4; l++)
        {
            object s = new ControlsSubMenuController.Schemes { name = "Layout" + l };
            foreach (var f in typeof(ControlsSubMenuController.Schemes).GetFields()) if (f.Name != "name") f.SetValue(s, f.Name + l);
            schemes.Add((ControlsSubMenuController.Schemes)s);
        }
        Set(page, "ControllerLayoutKeys", schemes);
        foreach (var f in typeof(ControlsSubMenuController).GetFields())
            if (f.FieldType == typeof(TranslationHook)) f.SetValue(page, Status(scheme, f.Name).GetComponent<TranslationHook>());
        // The keyboard grid: page / grid / rows / row header / cell, each cell a text four levels under the page.
        var grid = Child(page.gameObject, "ControlGrid");
        Set(page, "ControlGrid", grid);
        var rows = Child(grid, "Rows");
        page.cells = new GameObject[Cells.Length];
        for (int i = 0; i < Cells.Length; i++)
        {
            var h = MenuPrefabs.Header(rows, "Bind" + Cells[i].key, null);
            var cell = Child(h.gameObject, "Bind" + Cells[i].key + "Key").AddComponent<Text>();
            cell.font = Pixelmix;
            var kb = cell.gameObject.AddComponent<KeybindingCell>();
            kb.actionID = Cells[i].action;
            kb.pole = Cells[i].pole;
            UnityEventTools.AddPersistentListener(h.OnSubmit, kb.StartKeybinding);
            page.cells[i] = cell.gameObject;
        }
        return page;
    }

    public static VideoSubMenuController Video(GameObject canvas)
    {
        VideoSubMenuController page;
        var row = Page(canvas, "VideoMenu", out page);
        Set(page, "FOVSlider", MenuPrefabs.Slider(row, "VideoFOVSlider", page.FOVSliderChange));
        Set(page, "BrightnessSlider", MenuPrefabs.Slider(row, "BrightnessSlider", page.OnBrightnessChange));
        Set(page, "FOVHook", Status(row, "VideoFOVText").GetComponent<TranslationHook>());
        Row(row, page, "AntiAliasing", "AntiAliasingOptionSelect", null);
        Set(page, "AAStatusText", Child(row, "AntiAliasingStatus").AddComponent<Text>());
        Row(row, page, "Fullscreen", "FullscreenOptionSelect", "FullscreenOffOnText");
        Set(page, "TopHeader", Row(row, page, "Resolution", "ResolutionOptionSelect", null));
        Set(page, "ResolutionStatusText", Child(row, "ResolutionStatus").AddComponent<Text>());
        Row(row, page, "VSync", "VSyncOptionSelect", "VSyncOffOnText");
        Row(row, page, "LowRes", "LowResSelect", "LowResOffOnText");
        Row(row, page, "LowSpec", "LowSpecSelect", "LowSpecOffOnText");
        Set(page, "LeftPaginatorHeader", Row(row, page, "ResolutionsLeft", "LeftResolutionPaginateOptionSelect", null));
        Set(page, "RightPaginatorHeader", Row(row, page, "ResolutionsRight", "RightResolutionPaginateOptionSelect", null));
        // The grid of six resolutions a page, two a line; each header passes its place from 0 (the page steps on from the one before).
        var grid = Child(row, "ResolutionGrid");
        Set(page, "ResolutionGrid", grid);
        for (int i = 1; i <= 6; i++)
        {
            var h = MenuPrefabs.Header(grid, "Resolution" + i, null);
            h.transform.localPosition = new Vector3((i - 1) % 2 * 100f, -(i - 1) / 2 * 20f, 0f);
            UnityEventTools.AddIntPersistentListener(h.OnSubmit, page.ResolutionGridOptionSelect, i - 1);
        }
        return page;
    }
}
