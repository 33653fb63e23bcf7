// The hub of the game scene as the scene holds it, built from the real classes: the "Hub" bounds kept through unloads,
// its floor and walls and the player's spawn, the gun choice, the teleporter (with level 1's teleportExit in the start room), the
// mod machine, the zone enabler and its signs, the jukebox, the Game Boy and its battery, the secret safe, the arcade
// cabinet and the lighting presets.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using static MiniGameScenes;

public static class HubScene
{
    // Where the player spawns: on the hub's floor, facing the teleporter (north).
    public static Vector3 Spawn { get { return ModeScenes.Hub().transform.position; } }   // standing on the hub's floor

    // The start room of level 1 holds the point the teleporter puts the player at.
    public static void Register()
    {
        LevelRooms.Furnish("Start", room =>
        {
            if (LevelGenManager.CurrentLevel == 1) FirstScene.Child(room.gameObject, "teleportExit", new Vector3(0f, 0.1f, 0f));
        });
    }

    public static void Build(GameObject player)
    {
        var hub = ModeScenes.Hub().transform;
        // The hub's parts go under the Hub, which alone (with the teleporter) Pete's loader keeps through his levels; a start
        // past level 1 (the console's setLevel) lays them as scene roots, as the Hub goes when that level is built.
        var parts = LevelGenManager.forcedLevel > 1 ? null : hub;
        var roots = SceneManager.GetActiveScene().GetRootGameObjects();
        Func<string, Vector3, GameObject> at = (name, offset) =>
        {
            var go = Go(name, parts);
            go.transform.position = hub.position + offset;
            return go;
        };
        at("HubFloor", Vector3.down * 0.5f).AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
        Walls("HubWall", hub.position, 40f, parts);
        GiveHubParts(player);
        if (player.GetComponent<StrafeMan_Controller>().MyDescriptionText == null) GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());

        // The gun choice: a stand a primary, the gun to pick up, and its SetPrimary that the pickup's event calls.
        var guns = new[] { StrafeMan_Controller.primaryGun.Shotgun, StrafeMan_Controller.primaryGun.Machinegun };
        for (int i = 0; i < guns.Length; i++)
        {
            var stand = at(guns[i] + "Choice", new Vector3(-4f + 8f * i, 1f, 4f));
            var primary = stand.AddComponent<SetPrimary>();
            primary.Primary = guns[i];
            var item = stand.AddComponent<InventoryItem>();
            item.ItemName = PlayerRig.Guns[i][0];
            item.Quantity = 1;
            item.switchToWeapon = true;
            item.usingIcarusRail = false;
            item.Description = "";
            item.OptionalEvent = new UnityEvent();
            item.OptionalEvent.AddListener(primary.SetPlayerPrimary);
        }

        var jukebox = BuildJukebox(0);
        jukebox.transform.position = hub.position + new Vector3(-8f, 1f, 0f);
        var teleporter = BuildTeleporter(hub.position + new Vector3(0f, 1f, 10f));
        teleporter.jukeBox = jukebox;

        var machine = PropPrefabs.ModMachine(Enumerable.Range(0, 25).Select(i => (LevelGenManager.RunMod)(i == 20 ? (int)LevelGenManager.RunMod.Seed : i)).ToArray(), Enumerable.Range(1, 25).ToArray());
        machine.transform.position = hub.position + new Vector3(8f, 1f, 0f);
        foreach (var text in machine.GetComponentsInChildren<UnityEngine.UI.Text>(true)) text.font = OptionsPages.Pixelmix;
        HubMachines.Buttons(machine);
        machine.gameObject.SetActive(true);

        var signs = Enum.GetNames(typeof(LevelGenManager.eCurrentZone)).Select(z => at(z + "Sign", new Vector3(0f, 3f, 11f))).ToArray();
        foreach (var s in signs) s.SetActive(false);
        at("ZoneEnabler", Vector3.zero).AddComponent<ZoneEnabler>().ObjectToEnable = signs;

        // The Game Boy the player's prefab holds as a weapon (asleep until wielded), its pickup and a battery for it.
        var inv = player.GetComponent<vp_SimpleInventory>();
        if (inv.m_WeaponTypes.All(w => w.Name != "Gameboy"))
        {
            var gameboy = BuildGameboy(player.GetComponent<StrafeMan_Controller>().myCamera.transform, 60f);
            gameboy.gameObject.SetActive(false);
            gameboy.gameObject.AddComponent<AudioSource>();
            gameboy.gameObject.AddComponent<vp_FPWeapon>();
            player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
            inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "Gameboy" });
            inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "GameboyBattery", CanHave = 9 });
        }
        foreach (var pickup in new[] { "Gameboy", "GameboyBattery" })
        {
            var item = at(pickup + "Pickup", new Vector3(-12f, 1f, pickup == "Gameboy" ? 8f : 4f)).AddComponent<InventoryItem>();
            item.ItemName = pickup;
            item.Quantity = 1;
            item.switchToWeapon = pickup == "Gameboy";
            item.usingIcarusRail = false;
            item.Description = "";
        }

        BuildSecretSafe(hub.position + new Vector3(12f, 0.5f, 8f), out _);
        LuftensteinRooms.Cabinet(hub.position + new Vector3(-12f, 1.75f, 12f));
        BuildLighting();
        HubGames.Join(player, hub.position + new Vector3(12f, 1.75f, -8f), hub.position + new Vector3(4f, 1.75f, -8f), hub.position + new Vector3(-4f, 1.75f, -8f));
        PizzaLevels.Join(player);
        // The rest of the hub's parts, but for the teleporter (the loader keeps it apart), the lighting and the prefab holders.
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects().Except(roots))
            if (parts != null && root.activeSelf && root.GetComponentInChildren<teleportActions>() == null && root.GetComponent<LightingSceneAdjuster>() == null)
                root.transform.SetParent(parts, true);
    }
}
