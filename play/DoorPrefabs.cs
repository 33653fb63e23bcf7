// The carried things of the player prefab (the barrel in hand) and the level's barrels, keycards, laser grids and
// teleporter parts as their prefabs hold them, built by the host from the real classes.
using UnityEngine;

public static partial class PlayerRig
{
    // The thrown-barrel weapon: its view with the hands' animator and the three held models (each with its health), and
    // the world barrel it throws. The prefab holds it from the start, so Awake's lookup of it is made here too.
    public static BarrelThrow AddBarrelThrow(GameObject player)
    {
        var go = Child(Camera(player), "BarrelThrow", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        var shooter = go.AddComponent<vp_FPWeaponShooter>();
        shooter.ProjectileFiringRate = 1f;
        var hands = Child(go, "Hands", Vector3.zero);
        hands.AddComponent<Animator>();
        var held = hands.AddComponent<BarrelRef>();
        held.Barrel = Child(hands, "Barrel", Vector3.zero);
        held.FuseBarrel = Child(hands, "FuseBarrel", Vector3.zero);
        held.ToxicBarrel = Child(hands, "ToxicBarrel", Vector3.zero);
        foreach (var m in new[] { held.Barrel, held.FuseBarrel, held.ToxicBarrel }) { m.SetActive(false); m.AddComponent<HealthHandler>().health = 20f; }
        var thrower = go.AddComponent<BarrelThrow>();
        thrower.BarrelPrefab = DoorPrefabs.Barrel(Vector3.zero, true).gameObject;
        Listed(player, shooter, "", 1);
        StrafeMan_Controller.barrelThrow = thrower;
        return thrower;
    }
}

public static partial class PlayerRig
{
    // The teleporter part carried in hand (its view with the part model, acid and spray) and the HUD's install bar (its frame,
    // bar and caption); the prefab holds both, so Awake's lookups of them are made here too.
    public static TeleporterPartController AddTeleporterPartHands(GameObject player)
    {
        var go = Child(Camera(player), "TeleporterPartInHand", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        var shooter = go.AddComponent<vp_FPWeaponShooter>();
        shooter.ProjectileFiringRate = 1f;
        var model = Child(go, "Part", Vector3.zero);
        model.AddComponent<Animator>();
        var part = model.AddComponent<TeleporterPartRef>();
        part.renderer = model.AddComponent<MeshRenderer>();
        part.Materials = new[] { new Material(Shader.Find("Standard")) { name = "Part0" }, new Material(Shader.Find("Standard")) { name = "Part1" }, new Material(Shader.Find("Standard")) { name = "Part2" } };
        part.acid = Child(model, "Acid", Vector3.zero);
        part.acid.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        part.AcidSpray = Child(model, "AcidSpray", Vector3.zero);
        var tele = go.AddComponent<TeleporterPartController>();
        Listed(player, shooter, "", 1);
        var me = player.GetComponent<StrafeMan_Controller>();
        me.tele = tele;

        var bar = Child(me.HudGameObject, "InstallBar", Vector3.zero);
        bar.AddComponent<MeshRenderer>();
        Child(bar, "Bar", Vector3.zero).AddComponent<MeshRenderer>();
        Child(Child(bar, "Caption", Vector3.zero), "Text", Vector3.zero).AddComponent<UnityEngine.UI.Text>();
        me.installBar = bar.AddComponent<TeleporterInstallation>();
        me.installBar.installJingle = me.installBar.finalInstallJingle = Silence;
        return tele;
    }
}

public static class DoorPrefabs
{
    // The red barrel the player can grab: PropPrefabs' barrel with its model and the grab; in the scene or as a prefab.
    public static BarrelNewGrab Barrel(Vector3 position, bool prefab = false)
    {
        var go = PropPrefabs.Barrel(position, prefab ? LevelRooms.NewPrefab("[barrel]").transform : null).gameObject;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go.AddComponent<BarrelNewGrab>();
    }

    // The HUD's key card and fuse icons (blue, green, red; four fuses), all off.
    public static KeyCardIcons KeyCardIcons(GameObject player)
    {
        var go = Child(player.GetComponent<StrafeMan_Controller>().HudGameObject, "KeyCardIcons");
        var icons = go.AddComponent<KeyCardIcons>();
        icons.Keycards = new GameObject[3];
        icons.Fuses = new GameObject[4];
        for (int i = 0; i < 4; i++) { if (i < 3) (icons.Keycards[i] = Child(go, "Card" + i)).SetActive(false); (icons.Fuses[i] = Child(go, "Fuse" + i)).SetActive(false); }
        return icons;
    }

    // A key card door of the branch rooms, named as TestKeyCard finds it ("Blocker", "Blocker2"): the head door's leaf
    // and blocker, its painted panel and the four colours (blue, green, red, heads).
    public static KeyDoor KeyDoor(string name, Vector3 position)
    {
        var door = PropPrefabs.HeadKeyDoor(position);
        door.name = name;
        door.Colors = new Material[4];
        for (int i = 0; i < 4; i++) door.Colors[i] = new Material(Shader.Find("Standard")) { name = "KeyColor" + i };
        door.DoorRenderers = new Renderer[] { door.GetComponentInChildren<ScriptedMovement>().gameObject.AddComponent<MeshRenderer>() };
        return door;
    }

    // A coloured key card lying in a room: its pickup trigger, the card model (on a body) and its sounds.
    public static TestKeyCard KeyCard(Vector3 position, int color)
    {
        var go = new GameObject("KeyCard");
        go.transform.position = position;
        var trigger = go.AddComponent<SphereCollider>();
        trigger.isTrigger = true; trigger.radius = 1f;
        var card = Child(go, "Card");
        card.AddComponent<MeshRenderer>();
        card.AddComponent<Rigidbody>().isKinematic = true;
        var key = go.AddComponent<TestKeyCard>();
        key.mats = new Material[3];
        for (int i = 0; i < 3; i++) key.mats[i] = new Material(Shader.Find("Standard"));
        key.KeyCards = new[] { card };
        key.pickup = key.distantDoor = EnemyPrefabs.Silence;
        key.myColor = color;
        key.SetMaterial(color);
        return key;
    }

    // A laser lockdown at a doorway (facing along forward): the beams it turns off, the crossing trigger, and its monitor
    // (enemy count, locked/unlocked screens, the override bar and the button the player aims at, on the buttons' layer 12).
    public static LaserGrid LaserGrid(LevelNode1 node, Vector3 position, Vector3 forward)
    {
        var go = new GameObject("LaserGrid");
        go.SetActive(false);
        go.transform.position = position;
        go.transform.rotation = Quaternion.LookRotation(forward);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(4f, 4f, 0.2f); box.center = new Vector3(0f, 2f, 0f);
        var grid = go.AddComponent<LaserGrid>();
        grid.LockDownNode = node;
        grid.Disable = new[] { Child(go, "Beams") };
        var monitor = Child(go, "Monitor");
        monitor.transform.localPosition = new Vector3(2.5f, 1.75f, 0f);
        grid.tm = Child(monitor, "Count").AddComponent<UnityEngine.UI.Text>();
        grid.LockedBackground = Child(monitor, "Locked");
        grid.UnlockedBackground = Child(monitor, "Unlocked");
        grid.MonitorScreen = Child(monitor, "Screen").AddComponent<MeshRenderer>();
        grid.OverrideScreenMat = new Material(Shader.Find("Standard")) { name = "Override" };
        grid.LockedScreenMat = new Material(Shader.Find("Standard")) { name = "Locked" };
        grid.OverrideBar = Child(monitor, "OverrideBar").AddComponent<RectTransform>();
        grid.OverrideBarScreen = Child(monitor, "OverrideBarScreen");
        grid.MonitorButton = Child(monitor, "Button");
        grid.MonitorButton.layer = LayerNumber.Interactable;
        grid.MonitorButton.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
        grid.Deactivation = new[] { EnemyPrefabs.Silence };
        go.SetActive(true);
        return grid;
    }

    // A painting on the wall: its canvas (box, renderer, health), three pictures whole and broken, and the torn canvas prefab
    // it leaves.
    public static PaintingBreakable Painting(Vector3 position)
    {
        var go = new GameObject("Painting");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 0.1f);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 10f;
        go.AddComponent<Exploder>().LayersToNotCollideWith = new int[0];
        var torn = PlayerRig.Placeholder("TornPainting", 0);
        torn.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.AddComponent<WeightedRandom>().PossibleObjects = new[] { new WeightedRandom.WeightedObject { Obj = torn, Weight = 1 } };
        var p = go.AddComponent<PaintingBreakable>();
        p.UnBrokenTextures = new Texture2D[3];
        p.BrokenTextures = new Texture2D[3];
        for (int i = 0; i < 3; i++) { p.UnBrokenTextures[i] = new Texture2D(2, 2) { name = "Picture" + i }; p.BrokenTextures[i] = new Texture2D(2, 2) { name = "Torn" + i }; }
        p.PosOffset = new Vector3(0f, -0.5f, 0f);
        p.RotOffset = Quaternion.identity;
        go.SetActive(true);
        return p;
    }

    // A teleporter part lying in the level: its body, its acid battery gauge and the blast when the battery runs out.
    public static TeleporterPartGrab TeleporterPart(Vector3 position, int partID)
    {
        var go = new GameObject("TeleporterPart");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<Exploder>().LayersToNotCollideWith = new int[0];
        var part = go.AddComponent<TeleporterPartGrab>();
        part.PartID = partID;
        part.acid = Child(go, "Acid");
        part.acid.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.SetActive(true);
        return part;
    }

    // One piece of a shortcut teleporter in the hub: the button box the player aims at (layer 12) holding the piece's model,
    // ghostly until its save slot is set.
    public static TeleporterShortcutControl TeleporterPiece(Vector3 position, TeleporterShortcutControl.PartID teleporter, int part)
    {
        foreach (var clip in new[] { "BrokenAmbience_Loopable", "FixedAmbience_Loopable", "InstallBar_Drain", "InstallBar_Fill", "InstallBar_TransitionToDrain", "InstallBar_TransitionToInstall" })
            Resources.HostAssets["AudioClips/ShortcutTele_" + clip] = () => EnemyPrefabs.Silence;   // its sounds, loaded by name
        var box = new GameObject("TeleporterSocket" + part) { layer = LayerNumber.Interactable };
        box.SetActive(false);
        box.transform.position = position;
        var col = box.AddComponent<BoxCollider>();
        col.isTrigger = true; col.size = Vector3.one;
        var piece = Child(box, "Piece");
        piece.AddComponent<MeshRenderer>();
        var control = piece.AddComponent<TeleporterShortcutControl>();
        control.teleporterID = teleporter;
        control.thisPart = part;
        control.normalShader = new Material(Shader.Find("Standard")) { name = "Fixed" };
        control.ghostShader = new Material(Shader.Find("Standard")) { name = "Ghost" };
        control.objectsToToggle = new[] { Child(piece, "Glow") };
        control.objectsToToggle[0].SetActive(false);
        box.SetActive(true);
        return control;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
