// The full options menu's gameplay page as the prefab holds it, built by the host from the game's classes: the HUD size and
// voice sliders, the screen shake, crosshair and pickup rows with their translated status texts, and the language ticks.
using UnityEditor.Events;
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
}
