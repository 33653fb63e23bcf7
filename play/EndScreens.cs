// The end-of-run stats screen as the game's UI prefab holds it, built by the host from the real classes: XP bar, stat texts, zone pips, upgrade bars, wipe and reveal bars;
// and the credits scene that the win loads.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class EndScreens
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Register()
    {
        UnityEngine.SceneManagement.SceneManager.SceneBuilders["Credits"] = BuildCredits;
    }

    // The credits scene: its camera, the scrolling text (section titles and names) with the art beside it, the blocker
    // lowered before the scroll, the music.
    static void BuildCredits()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        var text = new GameObject("Credits");
        text.SetActive(false);
        text.AddComponent<Text>().rectTransform.sizeDelta = new Vector2(1200, 100);
        var credits = text.AddComponent<CreditsScreen>();
        credits.CreditsText = new[]
        {
            new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.SectionTitle, Text = "0001", EmptyLines = 1 },
            new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.Name, Text = "A. Coder" },
        };
        credits.Blocker = new GameObject("Blocker").transform;
        credits.AsciiArt = new GameObject("Ascii").transform;
        credits.Music = cam.AddComponent<AudioSource>();
        credits.Music.clip = FirstScene.Silence;
        credits.TextScrollSpeed = 20f;
        text.SetActive(true);
    }

    // Fills the stats screen's references on go (kept inactive until the menu shows it); alone, with its own event system.
    public static StatsScreenMenuController StatsScreen(GameObject go, bool alone = true)
    {
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        var s = go.AddComponent<StatsScreenMenuController>();
        if (alone) s.EventSystem = go.AddComponent<EventSystem>();
        s.DeselectProxy = Child(go, "DeselectProxy");
        s.PerkUnlockAnimation = new[] { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) };
        foreach (var f in typeof(StatsScreenMenuController).GetFields(Fields))
        {
            var t = f.FieldType;
            if (t == typeof(Text) || t == typeof(Image) || t == typeof(RectTransform)) f.SetValue(s, Child(go, f.Name).AddComponent(t));
            else if (t == typeof(GameObject) && f.DeclaringType == typeof(StatsScreenMenuController)) f.SetValue(s, Child(go, f.Name));
            else if (t == typeof(Transform)) f.SetValue(s, Row(go, f.Name, 5, false));
            else if (t == typeof(Text[])) f.SetValue(s, new[] { 0, 1, 2, 3 }.Select(i => Child(go, f.Name + i).AddComponent<Text>()));
            else if (t == typeof(Transform[])) f.SetValue(s, new[] { 0, 1, 2, 3 }.Select(i => Row(go, f.Name + i, 3, true)));
            else if (t == typeof(AudioClip)) f.SetValue(s, AudioClip.Create(f.Name, 441, 1, 44100, false));
        }
        foreach (var stat in new[] { "TimeStatText", "KillsStatText", "ScrapStatText", "CreditsStatText", "KilledByStatText", "BloodSpilledStatText", "TotalDeathsStatText", "LoopStatText" })
            Child(go, stat.Replace("Stat", "Title")).AddComponent<Text>();
        var wipeGo = Child(go, "WipeMask");
        wipeGo.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        wipeGo.AddComponent<RawImage>();
        var wipe = wipeGo.AddComponent<WipeMask>();
        var done = new UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(done, s.OnBloodWipeComplete);   // scene data: copied with the prefab
        typeof(WipeMask).GetField("OnCompletionValue", Fields).SetValue(wipe, done);
        typeof(StatsScreenMenuController).GetField("WipeMaskUIEffect", Fields).SetValue(s, wipe);
        s.FirstSelected = MenuPrefabs.Header(go, "Continue", s.OnContinueConfirm).gameObject;   // saves and goes back to the menu
        return s;
    }

    // Fills the murder zone death screen's references (the prefab holds the canvas, controller and Continue header): the
    // wipe, the reveal bars over the base window, the stat texts, the upgrade pip bars, the ten pyramid blockers, the
    // round lines (one per rooms-cleared count, 0-10) and the dark background of a win.
    public static MurderzoneEndScreenController MurderzoneEndScreen(MurderzoneEndScreenController s)
    {
        var go = s.gameObject;
        foreach (var f in typeof(MurderzoneEndScreenController).GetFields(Fields | BindingFlags.DeclaredOnly))
        {
            var t = f.FieldType;
            if (t == typeof(Text)) f.SetValue(s, Child(go, f.Name).AddComponent<Text>());
            else if (t == typeof(GameObject)) f.SetValue(s, Child(go, f.Name));
            else if (t == typeof(RectTransform)) { var r = Child(go, f.Name).AddComponent<RectTransform>(); r.sizeDelta = new Vector2(1920, 540); f.SetValue(s, r); }
            else if (t == typeof(Transform)) f.SetValue(s, Row(go, f.Name, 5, false));
        }
        s.PyramidBlockers = new int[10].Select(i => Child(go, "PyramidBlocker" + i));
        s.VictoryLines = new int[11].Select(i => "MZRoundLine" + i);
        s.DarkBackground.SetActive(false);
        var wipeGo = Child(go, "WipeMask");
        wipeGo.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        wipeGo.AddComponent<RawImage>();
        var wipe = wipeGo.AddComponent<WipeMask>();
        var done = new UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(done, s.OnBloodWipeComplete);
        typeof(WipeMask).GetField("OnCompletionValue", Fields).SetValue(wipe, done);
        typeof(MurderzoneEndScreenController).GetField("WipeMaskUIEffect", Fields).SetValue(s, wipe);
        UnityEditor.Events.UnityEventTools.AddPersistentListener(s.FirstSelected.GetComponent<Header>().OnSubmit, s.OnContinueConfirm);
        return s;
    }

    // A row of n children; pips carry an image and a marker child.
    static Transform Row(GameObject parent, string name, int n, bool pips)
    {
        var row = Child(parent, name);
        for (int i = 0; i < n; i++)
        {
            var c = Child(row, name + "_" + i);
            if (!pips) continue;
            c.AddComponent<RectTransform>();
            c.AddComponent<Image>();
            Child(c, "Marker");
        }
        return row.transform;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T[] Select<T>(this int[] ix, System.Func<int, T> f) { var r = new T[ix.Length]; for (int i = 0; i < ix.Length; i++) r[i] = f(i); return r; }
}
