// The hub's mini games joined to the start: the scenes and Resources assets that the hub's pieces and the secrets load
// (Luftenstein's rooms behind the arcade cabinet, the secret scenes' eyes, the rats map, Going Home, the jump map, the
// crossover dungeon game's cabinet scene "tt5"), and what the hub and the player prefab hold for them (the jump map's
// letters and trip parts, the win gun's grant, the dungeon game's console, cartridge and gamepad).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMGame = RenlaDex.TrappyMine.GameController;
using static MiniGameScenes;

public static class HubGames
{
    // Where the mini games' own scenes stand, away from the hub and the level (Luftenstein's floor at the height its spawn
    // manager sets barrels and pickups to).
    public static readonly Vector3 LuftAt = new Vector3(3000f, 1000f, 0f), GoingHomeAt = new Vector3(-3000f, 0f, 0f);

    public static void Register()
    {
        LuftensteinRooms.RegisterLuftensteinLevel(LuftAt, 4);
        RegisterSecretAssets();
        RegisterGoingHome(GoingHomeAt);
        // The rats map with its rat, a melee enemy that runs while the level's enemies are frozen, made as the scene loads.
        SceneManager.BuildScenes.Remove("RatsMap");
        SceneManager.BuildScenes.Add("RatsMap");
        SceneManager.SceneBuilders["RatsMap"] = () =>
        {
            var rat = EnemyPrefabs.Build(typeof(Enemy_Controller), Vector3.zero, 20f, "Rat");
            EnemyPrefabs.MeleeTree(rat);
            rat.GetComponent<Enemy_Controller>().IgnoreFreeze = true;
            rat.transform.SetParent(PrefabHolder("RatPrefab"), false);
            rat.SetActive(true);
            RegisterRatsMap(rat);
            SceneManager.SceneBuilders["RatsMap"]();
        };
        JumpMap.Register();
        // The dungeon game's cabinet building that the console loads additively, and the music the console plays over it.
        if (!SceneManager.BuildScenes.Contains("tt5")) SceneManager.BuildScenes.Add("tt5");
        SceneManager.SceneBuilders["tt5"] = () => BuildStrafegeon();
        Resources.HostAssets["AudioClips/bgm"] = () => Clip("bgm");
    }

    // A weapon the player's prefab holds asleep until handed over, joined to the handler's list in its sorted order, with
    // its inventory entry; null if the player has it already.
    internal static GameObject HeldWeapon(GameObject player, string name)
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        if (!inv.m_WeaponTypes.TrueForAll(w => w.Name != name)) return null;
        var go = Go(name, player.GetComponent<StrafeMan_Controller>().myCamera.transform);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = name });
        inv.m_ItemStatusDictionary = null;   // rebuilt from the lists on next use
        return go;
    }

    // The dungeon game's console in the hub (CheckForItems: the cartridge slot, its icons and the view it turns the player
    // to), the cartridge lying beside it, and the gamepad the player's prefab holds as a weapon (asleep until handed over).
    static void JoinDungeonGame(GameObject player, Vector3 hub)
    {
        var pad = HeldWeapon(player, "GungeonController");
        if (pad != null)
        {
            var g = pad.AddComponent<GungeonGamepad>();
            g.leftHand = Go("LeftHand", pad.transform).AddComponent<Animator>();
            g.rightHand = Go("RightHand", pad.transform).AddComponent<Animator>();
            g.fakeLeftHand = Go("FakeLeft", pad.transform).transform;
            g.fakeRightHand = Go("FakeRight", pad.transform).transform;
            player.GetComponent<vp_SimpleInventory>().m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "GungeonCart", CanHave = 1 });
        }
        var cart = Go("GungeonCartPickup");
        cart.transform.position = hub + new Vector3(12f, 1f, -3f);
        var item = cart.AddComponent<InventoryItem>();
        item.ItemName = "GungeonCart";
        item.Quantity = 1;
        item.usingIcarusRail = false;
        item.Description = "";
        var console = Button("GungeonConsole", hub + new Vector3(12f, 1.75f, 3f));
        console.SetActive(false);
        var screen = Go("ConsoleScreen", console.transform);
        screen.transform.localPosition = new Vector3(0f, 0.5f, 1f);
        var view = console.AddComponent<CinematicCameraMovement>();
        view.CameraTarget = screen;
        view.OnlyAllowForcedTrigger = true;
        view.KeepPlayerLocked = true;   // held while the dungeon game plays, let go at its end
        var items = console.AddComponent<CheckForItems>();
        items.CartIcon = Go("CartIcon", console.transform);
        items.ControllerIcon = Go("ControllerIcon", console.transform);
        items.CartridgeInConsole = Go("CartridgeInConsole", console.transform);
        console.SetActive(true);
    }

    // The player prefab's parts for the jump map (no letters yet, the white fade and the transition) and the hands that carry
    // the flowers (not held); the hub's win gun grant: a button whose press asks the store whether the bonus is owned, the
    // lever it would show standing hidden; Going Home's entry: the flower to pick and the flower box to take it to.
    public static void Join(GameObject player, Vector3 winGunAt, Vector3 flowerAt, Vector3 flowerBoxAt)
    {
        HeldWeapon(player, "FirewatchHands");
        Button("Flower", flowerAt).AddComponent<FlowerPickup>();
        var box = Button("FlowerBox", flowerBoxAt);
        Go("Flowers", box.transform).SetActive(false);
        box.AddComponent<LoadGoingHome>();
        JumpMap.GiveLetters(player, 0);
        JumpMap.GiveTripParts(player.GetComponent<StrafeMan_Controller>());
        var grant = Button("WinGunGrant", winGunAt).AddComponent<GrantWinGun>();
        grant.Lever = Go("WinGunLever", grant.transform);
        grant.Lever.SetActive(false);
        Press(grant.gameObject, grant.TryGrantGun);
        JoinDungeonGame(player, ModeScenes.Hub().transform.position);
        // The hub's rewards for the secrets done (as the save holds them): a trophy a mini game in a row on the hub's south
        // side, and the statue for all of them.
        var rewards = Go("HubRewards").AddComponent<HubRewardController>();
        var kinds = new[] { "joby", "luft", "jump", "trappy", "rats", "gungeon", "goingHome", "weltelix", "All" };
        for (int i = 0; i < kinds.Length; i++)
        {
            var trophy = Go(char.ToUpper(kinds[i][0]) + kinds[i].Substring(1) + "Trophy", rewards.transform);
            trophy.transform.position = ModeScenes.Hub().transform.position + new Vector3(-8f + 2f * i, 1f, -12f);
            trophy.SetActive(false);
            typeof(HubRewardController).GetField(kinds[i]).SetValue(rewards, new HubRewardController.HubReward { turnOn = new[] { trophy }, turnOff = new GameObject[0] });
        }
        // The jukebox's buttons in a row on its front (south) side: a zone each, loop, shuffle and power.
        var jukebox = UnityEngine.Object.FindObjectOfType<JukeboxControl>();
        var calls = new UnityEngine.Events.UnityAction[] { () => jukebox.ChangeSong(0), () => jukebox.ChangeSong(1), () => jukebox.ChangeSong(2), () => jukebox.ChangeSong(3), jukebox.ToggleLooping, jukebox.ToggleShuffle, jukebox.PowerOff };
        var names = new[] { "Zone0", "Zone1", "Zone2", "Zone3", "Loop", "Shuffle", "Power" };
        for (int i = 0; i < calls.Length; i++)
            Press(Button("Jukebox" + names[i], jukebox.transform.position + new Vector3(-1.8f + 0.6f * i, 0.75f, -0.5f), jukebox.transform), calls[i]);
    }

    // The Game Boy's screen as the player reads it: the mine's rows round the player (P), each cell its tile's kind (d dirt,
    // s stone, o obsidian, c coal, v diamond, C chest, X explosive crate or chest, T time, + combo and B bomb crates, #
    // bedrock, $ the treasure's chests), '.' dug or empty, '?' not yet seen, '*' loot; column 0 on the left.
    static void MineScreen(TMGame game)
    {
        var map = Get<RenlaDex.TrappyMine.Map>(game, "map");
        var seen = Get<Texture2D>(map, "visibilityTexture");
        var container = Get<Transform>(game, "spawnContainer");
        var player = UnityEngine.Object.FindObjectOfType<RenlaDex.TrappyMine.Player>();
        if (seen == null || player == null) return;
        var kinds = new System.Collections.Generic.Dictionary<string, char> { { "Dirt", 'd' }, { "Stone", 's' }, { "Obsidian", 'o' }, { "CoalTile", 'c' }, { "DiamondTile", 'v' }, { "Chest", 'C' }, { "ExplosiveChest", 'X' }, { "ExplosiveCrate", 'X' },
            { "TimeCrate", 'T' }, { "ComboCrate", '+' }, { "BombCrate", 'B' }, { "Indestructible", '#' }, { "EndExplosiveChest", '$' }, { "EndChest", '$' } };
        var cells = new char[10, map.Height];
        for (int x = 0; x < 10; x++) for (int y = 0; y < map.Height; y++) cells[x, y] = seen.GetPixel(x, y).a > 0 ? '?' : '.';
        foreach (var t in container.GetComponentsInChildren<RenlaDex.TrappyMine.Tile>())
            if (t.y >= 0 && t.y < map.Height) cells[t.x, t.y] = kinds.TryGetValue(t.name.Replace("(Clone)", ""), out var k) ? k : 't';
        Func<Vector3, (int x, int y)> cell = w => { var l = container.InverseTransformPoint(w); return (Mathf.FloorToInt(l.x), Mathf.FloorToInt(l.y) + map.Height); };
        foreach (var l in UnityEngine.Object.FindObjectsOfType<RenlaDex.TrappyMine.Loot>()) { var c = cell(l.transform.position); if (c.x >= 0 && c.x < 10 && c.y >= 0 && c.y < map.Height) cells[c.x, c.y] = '*'; }
        var p = cell(player.transform.position + Vector3.up * 0.5f);
        Console.WriteLine("  mine screen (row " + map.Height + " the surface's air):");
        for (int y = Math.Min(map.Height, p.y + 2); y >= Math.Max(0, p.y - 6); y--)
        {
            var row = new char[10];
            for (int x = 0; x < 10; x++) row[x] = x == p.x && y == p.y ? 'P' : y == map.Height ? '.' : cells[x, y];
            Console.WriteLine("    " + y.ToString("00") + " " + new string(row));
        }
    }

    // A StrafeButton on the object whose press calls the given action.
    static void Press(GameObject go, UnityEngine.Events.UnityAction action)
    {
        var b = go.AddComponent<StrafeButton>();
        b.OnSelectedEvent = new UnityEngine.Events.UnityEvent();
        b.OnDeselectedEvent = new UnityEngine.Events.UnityEvent();
        b.OnPressedEvent = new UnityEngine.Events.UnityEvent();
        b.OnPressedEvent.AddListener(action);
    }

    // What the player sees of a mini game for the host's status line: the Game Boy's battery and the mine's run, the
    // dungeon game's state, the LuftMan's place and HUD.
    public static void Status()
    {
        PizzaLevels.Status();
        var gb = UnityEngine.Object.FindObjectOfType<GameboyController>();
        var tm = RenlaDex.TrappyMine.TrappyMine.Instance;
        var over = UnityEngine.Object.FindObjectOfType<RenlaDex.TrappyMine.GameOver>();
        if (gb != null || tm != null)
            Console.WriteLine("  game boy:" + (gb != null ? " battery " + (int)gb.batteryCurrentLife + " of " + gb.batteryLife + " s" : "") + (tm != null ? ", mine score " + tm.CurrentScore + ", high " + tm.HighScore : "") +
                              (TMGame.Instance != null ? ", time " + Get<int>(TMGame.Instance, "currentTimeInt") + ", depth " + Get<int>(TMGame.Instance, "depthInt") + ", blocks " + TMGame.Instance.BlocksDestroyed +
                              (Get<bool>(TMGame.Instance, "treasureFound") ? ", treasure found" : "") + (TMGame.Instance.IsGameOver ? ", game over" : "") : "") + (over != null ? ", game over screen: " + Get<RenlaDex.TrappyMine.GameOverType>(over, "gameOverType") : "") +
                              (STRAFESave.GetCachedSave().trappyCompleted ? ", mine completed" : ""));
        if (TMGame.Instance != null && !TMGame.Instance.IsGameOver) MineScreen(TMGame.Instance);
        var jukebox = JukeboxControl.Jukebox;
        if (jukebox != null && !string.IsNullOrEmpty(jukebox.SongName.text) && MusicController.TheMusicController != null)
            Console.WriteLine("  jukebox: " + jukebox.ZoneName.text + " - " + jukebox.SongName.text + ", playing " + (MusicController.TheMusicController.PrimarySource.clip != null ? MusicController.TheMusicController.PrimarySource.clip.name : "nothing"));
        else if (MusicController.TheMusicController != null && MusicController.TheMusicController.PrimarySource != null && MusicController.TheMusicController.PrimarySource.isPlaying)
            Console.WriteLine("  music: " + MusicController.TheMusicController.PrimarySource.clip.name);
        var dungeon = UnityEngine.Object.FindObjectOfType<StrafegeonTitleController>();
        if (dungeon != null) Console.WriteLine("  dungeon game: " + GameManager.Instance.CurrentState + (dungeon.VictoryImage[1].color == Color.white ? ", victory" : ""));
        var luft = LuftMan.TheLuftMan;
        if (luft != null && luft.activeInHierarchy)
        {
            var hud = UnityEngine.Object.FindObjectOfType<orthoHell>();
            Console.WriteLine("  luftenstein: LuftMan at " + luft.transform.position + (hud != null ? ", time " + hud.Timer_text.Text + ", health " + hud.Health_text.Text + ", soldiers " + hud.SoldierCount_text.Text + ", ammo " + hud.Ammo_text.Text : ""));
        }
    }
}

