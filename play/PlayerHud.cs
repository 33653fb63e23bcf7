// The player prefab's HUD as the game's prefab holds it, built by the host from the real classes: counters, bars, item icons, item pool, consumables, stat tracking.
using UnityEngine;
using UnityEngine.UI;

public static class PlayerHud
{
    // Adds the HUD to a player as PlayerRig.Build makes it (before its first frame, while the HUD is still under it); returns the player's HUD if it has one.
    public static HudAnimator Add(GameObject player)
    {
        // The true argument makes the lookup include inactive children, so a second call returns
        // the HUD it finds and adds no second item pool, HUD animator or weapon-key canvas.
        var had = player.GetComponentInChildren<HudAnimator>(true);
        if (had != null) return had;
        // The player must already carry a StrafeMan_Controller whose HudGameObject is set, as
        // PlayerRig.Build does before calling this; otherwise the line reading HudGameObject fails
        // on a null controller.
        var controller = player.GetComponent<StrafeMan_Controller>();
        // consumableController and itemPool are static fields on StrafeMan_Controller, so every
        // controller shares them and they point at the most recently added player's components.
        StrafeMan_Controller.consumableController = player.GetComponent<ConsumablesController>() ?? player.AddComponent<ConsumablesController>();   // one, the rig's
        StrafeMan_Controller.itemPool = player.AddComponent<ItemsPool>();
        // An empty array rather than null lets code that walks the store items see zero entries.
        StrafeMan_Controller.itemPool.storeItems = new ItemsPool.StoreItems[0];
        var hud = controller.HudGameObject;

        hud.SetActive(false);
        var anim = hud.AddComponent<HudAnimator>();
        anim.Life = Counter(hud, "Life", 3);
        anim.Shield = Counter(hud, "Shield", 3);
        anim.Scrap = Counter(hud, "Scrap", 5);
        anim.Cash = Counter(hud, "Cash", 4);
        anim.ClipCount = Counter(hud, "ClipCount", 3);
        anim.LoadedAmmo = Counter(hud, "LoadedAmmo", 3);
        anim.healthBar = Bar(hud, "HealthBar");
        anim.shieldBar = Bar(hud, "ShieldBar");
        // As with the item lists, empty arrays stand where the prefab would hold targets or items,
        // so loops over them simply do nothing.
        anim.HudTargets = new Transform[0];

        var icons = hud.AddComponent<ItemIconController>();
        icons.iconObject = Renderer(hud, "Icon");
        icons.iconObject.AddComponent<ItemIconUse>().controller = icons;
        icons.objects = new System.Collections.Generic.List<GameObject>();
        icons.items = new ItemIconController.Items[0];
        var stats = new GameObject("StatsScreenItems");
        stats.transform.SetParent(hud.transform, false);
        stats.SetActive(false);
        icons.statsScreen = stats.AddComponent<StatsScreenItemIcon>();
        icons.statsScreen.items = new System.Collections.Generic.List<ItemIconController.Items>();
        icons.statsScreen.noItemText = new GameObject("NoItems");
        icons.statsScreen.noItemText.transform.SetParent(stats.transform, false);
        // Three grid sizes, each with its own set of icon slots and one selection box.
        icons.statsScreen.icons = new StatsScreenItemIcon.Icons[3];
        icons.statsScreen.SelectionBoxes = new GameObject[3];
        for (int size = 0; size < 3; size++)
        {
            // Slot counts grow with the size index: 0 gives 4×3=12, 1 gives 5×4=20, 2 gives
            // 6×5=30, so 62 Image slots are made under the stats object.
            int n = (4 + size) * (3 + size);
            icons.statsScreen.icons[size].icons = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                var slot = new GameObject("Slot" + size + "_" + i);
                slot.transform.SetParent(stats.transform, false);
                slot.AddComponent<Image>();
                icons.statsScreen.icons[size].icons[i] = slot;
            }
            icons.statsScreen.SelectionBoxes[size] = new GameObject("Selection" + size);
            icons.statsScreen.SelectionBoxes[size].transform.SetParent(stats.transform, false);
        }
        // The super hot line: its words one at a time (SetText), each with a white flash that fades out.
        var superhot = new GameObject("SuperhotText");
        superhot.transform.SetParent(hud.transform, false);
        controller.superhotText = superhot.AddComponent<SuperhotTextEffect>();
        controller.superhotText.text = superhot.AddComponent<Text>();
        // The text is hidden and the flash starts fully transparent and disabled, so nothing shows
        // until the effect turns them on.
        controller.superhotText.text.enabled = false;
        var flash = new GameObject("WhiteFlash");
        flash.transform.SetParent(superhot.transform, false);
        controller.superhotText.whiteFlash = flash.AddComponent<SpriteRenderer>();
        controller.superhotText.whiteFlash.color = new Color(1f, 1f, 1f, 0f);
        controller.superhotText.whiteFlash.enabled = false;
        flash.AddComponent<FadeOut>();
        hud.SetActive(true);
        // The weapon-key canvas is made at the scene root rather than under the player, and the
        // returned component is not kept here.
        GunKeys();
        return anim;
    }

    // The weapon-key strip, a canvas of its own beside the player: a fading group of six rows (keys 1-6), one icon a weapon
    // that has one, in the order of STRAFE_InventoryOrder.KeyToWeaponName(key, true).
    static readonly string[][] KeyIcons =
    {
        new[] { "MeleeFists", "MeleeWrench", "StrafeShotgun", "StrafeMachineGun", "StrafeRailgun" },
        new[] { "StrafeGenericShotgun", "StrafeGenericMachinegun", "StrafeGenericRailgun" },
        new[] { "StrafeGrenadeLauncher", "StrafeNailgun", "StrafeGenericSpinfusor" },
        new[] { "StrafePistol", "StrafePlasmaGun", "StrafeBazooka" },
        new[] { "StrafeScifiShotgun", "StrafeHomingMachineGun", "StrafeHomingShotgun" },
        new[] { "StrafeForceBlaster", "StrafeGrowGun" },
    };

    /// <summary>
    /// Builds one Row per entry of KeyIcons and one icon per name, 5+3+3+3+3+2 = 19 icons in all;
    /// each is named by its weapon so it can be found by that name.
    /// </summary>
    static GunKeysUI GunKeys()
    {
        var root = new GameObject("GunKeysUI");
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        var group = new GameObject("Rows");
        group.transform.SetParent(root.transform, false);
        group.AddComponent<RectTransform>();
        group.AddComponent<CanvasGroup>();
        foreach (var names in KeyIcons)
        {
            var row = new GameObject("Row");
            row.transform.SetParent(group.transform, false);
            row.AddComponent<RectTransform>();
            foreach (var n in names)
            {
                var icon = new GameObject(n);
                icon.transform.SetParent(row.transform, false);
                icon.AddComponent<RectTransform>();
                icon.AddComponent<Image>();
                var ui = icon.AddComponent<WeaponUI>();
                // Each icon gets two separate 1×1 textures as its inactive and active sprites,
                // with pivot at the corner.
                ui.inactive = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                ui.active = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            }
        }
        // GunKeysUI is added last, after the rows and icons already exist under the root.
        return root.AddComponent<GunKeysUI>();
    }

    // A row of digits: the first digit is a quad child the counter copies.
    static HudText Counter(GameObject hud, string name, int digits)
    {
        var go = new GameObject(name);
        go.transform.SetParent(hud.transform, false);
        // Only one Digit child is made, whatever the digit count; the counter works from it and
        // the number in digits.
        Renderer(go, "Digit");
        var text = go.AddComponent<HudText>();
        text.digits = digits;
        return text;
    }

    static HealthScaler Bar(GameObject hud, string name)
    {
        var parent = new GameObject(name);
        parent.transform.SetParent(hud.transform, false);
        // The HealthScaler sits on the Cells child, not on the named parent object, so the bar's
        // scaling acts on that child.
        return Renderer(parent, "Cells").AddComponent<HealthScaler>();
    }

    static GameObject Renderer(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.AddComponent<MeshFilter>();
        // Every call makes a new Standard material, so no two HUD renderers share one.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go;
    }
}
