// Menu parts as the game's scenes and prefabs hold them, built by the host from the real classes: the main menu's
// new-game-plus cartridge, the quick restart's lives display and the level unload's tip text.
using UnityEngine;
using UnityEditor.Events;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MenuParts
{
    // The new-game-plus cartridge below the play screen (options and play lead down to it, up goes back to play): its
    // animator ("Hovered", "NGP") and model; NGP_Controller hides it and forces the short game until the save holds a win.
    public static NGP_Controller NewGamePlus(MainMenuController menu, MainMenuNavTarget play, MainMenuNavTarget options, MainMenuNavTarget tutorial)
    {
        var go = new GameObject("NGPCartridge");
        go.transform.SetParent(play.transform.parent, false);
        var dir = new Vector3(0f, -1f, 1f);
        go.transform.localPosition = dir.normalized * 3f;
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        var t = go.AddComponent<MainMenuNavTarget>();
        t.LocalEulerTarget = Quaternion.LookRotation(dir).eulerAngles;
        t.OnHovered = new UnityEvent(); t.OnUnhovered = new UnityEvent(); t.OnConfirm = new UnityEvent();
        UnityEventTools.AddPersistentListener(t.OnHovered, menu.OnNGPHovered);
        UnityEventTools.AddPersistentListener(t.OnUnhovered, menu.OnNGPUnhovered);
        UnityEventTools.AddPersistentListener(t.OnConfirm, menu.OnNGPConfirm);
        t.UpNav = play; t.LeftNav = tutorial;
        play.DownNav = t; options.DownNav = t;
        go.AddComponent<Animator>();
        FirstScene.Child(go, "Cartridge").AddComponent<SkinnedMeshRenderer>();
        var ngp = go.AddComponent<NGP_Controller>();
        ngp.OptionsTaget = options; ngp.PlayGameTaget = play;
        ngp.hover = ngp.insert = ngp.eject = FirstScene.Silence;
        menu.NGP_Controller = ngp;
        return ngp;
    }

    // The quick restart's overlay holds the lives counter, which shows the lives left (child n for n lives) once a life
    // is lost; each picture goes with its counter when played. (Held one level deeper, the counter would take the
    // overlay down as soon as the level is built, which on this host comes before its 0.75 s delay.)
    public static void LivesDisplay(GameObject quickRestart)
    {
        var counter = FirstScene.Child(quickRestart, "LivesCounter");
        for (int i = 0; i <= 3; i++)
        {
            var n = FirstScene.Child(counter, "Lives" + i);
            n.SetActive(false);
            n.AddComponent<RawImage>().texture = new Texture2D(2, 2) { name = "Lives" + i };
            var a = n.AddComponent<RawImageAnimator>();
            a.manualPlay = true; a.loop = false; a.fps = 8; a.columns = 8; a.DestroyOnFinish = a.CanDestroyParent = true;
        }
        counter.AddComponent<LivesCounter>();
    }

    // The level unload's loading bars: the tip text (three levels under the root, as the game's Pete levels drop the
    // root through it) and the bars (child 1, hidden once the level is built while the tip still shows).
    public static void LoadingBars(GameObject bars)
    {
        var tip = FirstScene.Child(FirstScene.Child(FirstScene.Child(bars, "Canvas"), "Tips"), "TipText");
        tip.AddComponent<Text>();
        FirstScene.Child(bars, "Bars");
        var tips = tip.AddComponent<TipTextController>();
        var any = LevelGenManager.eCurrentZone.Murderzone;   // the game's placeholder for any zone
        tips.Tips = new[]
        {
            Tip("Reload before you turn the corner", any), Tip("Barrels blow up when shot", any),
            Tip("Scrap buys upgrades", any), Tip("Credits buy items at the vendors", any),
            Tip("Monster closets open as you come near", any), Tip("Key cards open the locked doors", any),
            Tip("Shoot the head for more damage", any), Tip("Save tubes keep a quick save", any),
            Tip("Shields come back, health does not", any), Tip("Crates hold loot", any),
            Tip("Food heals", any), Tip("Jump pads throw you up", any), Tip("Look for secret walls", any),
            Tip("The map shows the rooms you have seen", any),
            Tip("Grunts hit hard up close", LevelGenManager.eCurrentZone.Icarus), Tip("Acid burns", LevelGenManager.eCurrentZone.Canyon),
            Tip("Carriers drop from the ceiling", LevelGenManager.eCurrentZone.Cave), Tip("Lasers lock the halls", LevelGenManager.eCurrentZone.Complex),
        };
    }

    static TipTextController.TipText Tip(string text, LevelGenManager.eCurrentZone zone)
    {
        return new TipTextController.TipText { text = text, zone = zone, level = TipTextController.ZoneLevel.Any };
    }
}
