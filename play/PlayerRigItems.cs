// The player prefab's items, added after Build: the consumables (blood bag, trip bomb, turret buddy) as weapons, the HUD row of their icons (Build's), and the HUD's item icons.
using UnityEngine;

public static partial class PlayerRig
{
    // The consumables held as weapons, one charge each as the inventory holds them; returns the HUD row of their icons (Build's).
    public static ConsumableIconController AddConsumables(GameObject player)
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        foreach (var n in new[] { "StrafeBloodbag", "StrafeTripBomb" })
            inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = n, MaxAmmo = 5, LoadedAmmo = 1 });
        inv.m_ItemStatusDictionary = null;

        // the blood bag: squeezed (Shoot) it heals, then the bag is put away and the weapon held before comes back
        var bag = Child(Camera(player), "StrafeBloodbag", Vector3.zero);
        bag.SetActive(false);
        bag.AddComponent<vp_FPWeapon>();
        var model = Child(bag, "BagModel", Vector3.zero);
        model.AddComponent<Animator>();
        var anim = bag.AddComponent<ConsumableAnimation>();
        anim.startingConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = true } };
        anim.sequenceConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = false, delay = 0.7f } };
        anim.animator = model.GetComponent<Animator>();
        bag.AddComponent<BloodbagSqueeze>().Squeezeplosion = Placeholder("Squeezeplosion", 0);
        var bomb = Child(Camera(player), "StrafeTripBomb", Vector3.zero);
        bomb.SetActive(false);
        bomb.AddComponent<vp_FPWeapon>();
        // the turret buddy: Shoot throws the buddy (its prefab) from the muzzle, then the weapon held before comes back
        var buddy = Launcher<vp_FPWeaponShooter>(player, "StrafeTurretBuddy", EnemyPrefabs.TurretBuddy(), 1f, "", 5).gameObject;
        inv.GetWeaponStatus("StrafeTurretBuddy").LoadedAmmo = 1;
        var buddyModel = Child(buddy, "BuddyModel", Vector3.zero);
        var throwAnim = buddy.AddComponent<ConsumableAnimation>();
        throwAnim.startingConditions = new[] { new ConsumableAnimation.Objects { obj = buddyModel, toggle = true } };
        throwAnim.sequenceConditions = new[] { new ConsumableAnimation.Objects { obj = buddyModel, toggle = false } };
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();

        return player.GetComponent<StrafeMan_Controller>().HudGameObject.GetComponentInChildren<ConsumableIconController>(true);
    }

    // The rig's HUD row of the consumables' icons, beside its ConsumablesController: a template icon copied once per item,
    // lit while its item is the one held.
    static void ConsumableIcons(GameObject player)
    {
        var hud = player.GetComponent<StrafeMan_Controller>().HudGameObject;
        var row = Child(hud, "ConsumableIcons", Vector3.zero);
        row.SetActive(false);
        var icon = Child(row, "ConsumableIcon", Vector3.zero);
        icon.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        icon.AddComponent<ConsumablesIcon>().controller = player.GetComponent<ConsumablesController>();
        var icons = row.AddComponent<ConsumableIconController>();
        icons.controller = icon.GetComponent<ConsumablesIcon>().controller;
        icons.iconObject = icon;
        icons.objects = new System.Collections.Generic.List<ConsumablesIcon>();
        icons.items = new[] { Consumable("StrafeBloodbag"), Consumable("StrafeTripBomb"), Consumable("StrafeTurretBuddy") };
        row.SetActive(true);
    }

    static ConsumableIconController.Items Consumable(string name)
    {
        return new ConsumableIconController.Items { inventoryString = name, material = new Material(Shader.Find("Standard")) { name = name }, materialOn = new Material(Shader.Find("Standard")) { name = name + "On" } };
    }

    // An item of the inventory with its HUD icon (before the HUD's first frame, when the icon controller copies its template per item).
    public static void AddItemIcon(GameObject player, string name, ItemIconController.useCase use)
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = name, CanHave = 1 });
        inv.m_ItemStatusDictionary = null;
        var icons = player.GetComponentInChildren<ItemIconController>(true);
        icons.items = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(icons.items, new ItemIconController.Items
            { inventoryString = name, material = new Material(Shader.Find("Standard")) { name = name }, itemDescription = name, use = use }));
        var template = icons.iconObject.GetComponent<ItemIconUse>();
        template.baseOpacity = 0.3f;
        template.fadeSpeed = 1f;
    }
}
