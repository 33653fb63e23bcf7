// The Icarus merchant's shop, built from the real classes as its prefab would hold it, under level 2's start room (Icarus
// Two's): FirstMerchantSpawn on its root (kept on Icarus level 2 only); the entrance (MerchantEntrance: its sliding door on
// a ScriptedMovement, its light and lamp, the WalkUp trigger before it) in the room's south-east corner with the ladder's
// top and WalkOut behind it; below the floor the shop, the ladder's foot (GoDownLadder), the merchant (Merchant_Controller with
// CosmoAttackListener) and his hologram beside him (HologramPrism, HologramScreen holding MerchantSelections: its row
// templates with MerchantSelectionsText, MerchantLineSelector on the buttons' layer 12, the scroll nub; each line's event
// turns on a pickup on the floor before it), turned on and off by its PlayerTriggers' events (TurnOnScreen, TurnOffScreen);
// the exit door (a MerchantEntrance with exit set), Exit1 and MerchantMusicExit past it and Exit2 at
// the way out's ladder top in the room; and the unlock terminal (MerchantComputer, whose ScriptedMovement slides the
// MerchantUnlock key into a GenericTrigger whose event calls MerchantEntrance.Unlock, by the UnlockTerminalScreen).
// Icarus Two names a merchant (MerchantIndex, Merchant) but lays no room for him, so the start hangs the shop on the
// start room that Icarus Two lays first.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static FirstScene;

public static class IcarusMerchant
{
    // The shop's floor, under the start room's and below the level's pooling cushion (src/LevelGenManager.cs
    // BuildPoolingCushion: a trigger from 1.5 to 4.5 m under the rooms' floors, that takes a player in it as fallen through the map).
    const float Down = -9f;

    public static void Build(LevelNode1 room)
    {
        var shop = Child(room.gameObject, "IcarusMerchant");
        shop.SetActive(false);
        shop.AddComponent<FirstMerchantSpawn>();

        // The shop's shell under the start room's floor: its floor, four walls, and the wall between it and the way out.
        Box(shop, "ShopFloor", new Vector3(0f, Down - 0.25f, 0f), new Vector3(12f, 0.5f, 12f));
        Box(shop, "ShopWall N", new Vector3(0f, Down + 4.25f, 6f), new Vector3(12f, 8.5f, 0.5f));
        Box(shop, "ShopWall S", new Vector3(0f, Down + 4.25f, -6f), new Vector3(12f, 8.5f, 0.5f));
        Box(shop, "ShopWall E", new Vector3(6f, Down + 4.25f, 0f), new Vector3(0.5f, 8.5f, 12f));
        Box(shop, "ShopWall W", new Vector3(-6f, Down + 4.25f, 0f), new Vector3(0.5f, 8.5f, 12f));
        Box(shop, "ExitWall S", new Vector3(-3f, Down + 4.25f, -4f), new Vector3(0.5f, 8.5f, 4f));
        Box(shop, "ExitWall N", new Vector3(-3f, Down + 4.25f, 4f), new Vector3(0.5f, 8.5f, 4f));
        Box(shop, "ExitLintel", new Vector3(-3f, Down + 5.75f, 0f), new Vector3(0.5f, 5.5f, 4f));
        Box(shop, "VestibuleWall", new Vector3(2f, 3f, -4.75f), new Vector3(0.2f, 6f, 2.5f));   // up in the room, beside the ladder's top

        // The entrance: facing the shop (south), so its scan looks over the room; the ladder's top behind it, its foot below.
        var entrance = Door(shop, "MerchantEntrance", new Vector3(4f, 0f, -3.5f), 180f, false);
        var walkUp = Trigger(shop, "WalkUp", new Vector3(4f, 0f, -2f), new Vector3(4f, 2f, 2.5f));
        Child(shop, "LadderTop", new Vector3(4f, 0f, -5f));
        var ladder = Trigger(shop, "Ladder", new Vector3(4f, Down, -5f), new Vector3(2f, 2f, 2f));

        // The way out: the exit door in the wall to the west (opened by WalkOut, in the entrance past its door, while the merchant
        // is happy), Exit1 and the music's exit past it, and the ladder up to the room, whose top holds Exit2.
        var exit = Door(shop, "MerchantExitDoor", new Vector3(-3f, Down, 0f), -90f, true);
        var walkOut = Trigger(shop, "WalkOut", new Vector3(4f, 0f, -5f), new Vector3(3.5f, 2f, 2f));   // past the entrance: the music kept, the way out opened
        var exit1 = Trigger(shop, "Exit1", new Vector3(-4.5f, Down, 0f), new Vector3(2f, 2f, 4f));
        var musicExit = Trigger(shop, "MerchantMusicExit", new Vector3(-4.5f, Down, -3f), new Vector3(2f, 2f, 2f));
        Child(shop, "ExitLadder", new Vector3(-5f, Down, 4f));
        var exit2 = Trigger(shop, "ExitLadderTop", new Vector3(3f, 0f, 3.5f), new Vector3(2f, 2f, 2f));
        entrance.WalkUp = walkUp; entrance.GoDownLadder = ladder; entrance.WalkOut = walkOut;
        entrance.Exit1 = exit1; entrance.Exit2 = exit2; entrance.MerchantMusicExit = musicExit;
        entrance.ExitDoor = exit;

        // The merchant at the back wall, facing the ladder; his guard's ambush locks both doors.
        var merchant = EnemyPrefabs.Build(typeof(Merchant_Controller), Vector3.zero, 50f, "IcarusMerchantMan");
        merchant.transform.SetParent(shop.transform, false);
        merchant.transform.localPosition = new Vector3(0f, Down, 4.5f);
        merchant.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        var man = merchant.GetComponent<Merchant_Controller>();
        var listener = merchant.AddComponent<CosmoAttackListener>();
        listener.MerchantDoor = entrance.gameObject;
        listener.IcarusExitDoor = exit;
        listener.DoorsToOpen = new Animator[0]; listener.MovementToTrigger = new ScriptedMovement[0];
        listener.TweensToTrigger = new DG.Tweening.DOTweenAnimation[0]; listener.Turrets = new BehaviorDesigner.Runtime.BehaviorTree[0];
        listener.TextureAnimatorsToActivate = new textureAnimator[0]; listener.collidersToDisable = new Collider[0];
        listener.OtherAnimatorsToTrigger = new Animator[0]; listener.ObjectsToToggleOn = new GameObject[0];
        merchant.SetActive(true);

        // His hologram beside him (off until the player stands before it; a gun pointed at him puts it out).
        man.HologramPrism = Child(shop, "HologramPrism", new Vector3(1.6f, Down + 0.5f, 3.8f));
        man.HologramPrism.AddComponent<MeshRenderer>().sharedMaterial = Mat("HologramPrism");
        man.HologramPrism.SetActive(false);
        man.HologramScreen = Hologram(shop, new Vector3(1.6f, Down + 1.7f, 3.2f));
        var area = Trigger(shop, "HologramArea", new Vector3(1.6f, Down, 1.8f), new Vector3(2.5f, 2f, 2f));
        var platform = Trigger(shop, "HologramPlatform", new Vector3(1.6f, Down, 1.8f), new Vector3(4f, 2f, 3.5f));
        area.OptionalEvent = new UnityEngine.Events.UnityEvent();
        UnityEventTools.AddPersistentListener(area.OptionalEvent, man.TurnOnScreen);
        platform.OptionalExitEvent = new UnityEngine.Events.UnityEvent();
        UnityEventTools.AddPersistentListener(platform.OptionalExitEvent, man.TurnOffScreen);
        man.PlayerEnterHologramArea = area; man.PlayerExitPlatform = platform;

        // The unlock terminal by the exit door: its screen, and the key its computer slides down into the slot that unlocks.
        var computer = Child(shop, "MerchantComputer", new Vector3(-2.6f, Down + 1.3f, -3.5f));
        computer.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);   // its front to the shop
        computer.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.3f);
        var screen = Child(shop, "UnlockTerminalScreen", new Vector3(-2.7f, Down + 2.1f, -3.5f));
        var picture = Child(screen, "Screen");
        picture.AddComponent<MeshRenderer>().sharedMaterial = Mat("UnlockScreen");
        picture.AddComponent<NickAnimator>().Images = new[] { new Texture2D(2, 2) };
        entrance.UnlockTerminalScreen = screen;
        var key = Child(shop, "MerchantUnlock", new Vector3(-3f, Down + 3f, -3.5f));
        key.layer = 2;   // inside the wall, out of the rays' way
        key.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        key.AddComponent<Rigidbody>().isKinematic = true;
        key.AddComponent<MerchantUnlock>().MerchantDoor = entrance;
        var slide = Movement(key, new Vector3(0f, -0.8f, 0f), 30);
        var slot = Child(shop, "UnlockSlot", new Vector3(-3f, Down + 2.2f, -3.5f));
        slot.layer = 2;
        var slotBox = slot.AddComponent<BoxCollider>();
        slotBox.isTrigger = true; slotBox.size = Vector3.one * 0.3f;
        var unlock = slot.AddComponent<GenericTrigger>();
        unlock.LimitLayer = 2;
        unlock.OptionalEvent = new UnityEngine.Events.UnityEvent();
        UnityEventTools.AddPersistentListener(unlock.OptionalEvent, entrance.Unlock);
        var terminal = computer.AddComponent<MerchantComputer>();
        terminal.iControl = slide;
        terminal.confirm = Silence;
        shop.SetActive(true);
    }

    // A door of the shop: its leaf (the MerchantEntrance on its ScriptedMovement, rising 4 m and stopping open, then down and
    // stopping shut), its light and lamp over the doorway, its sounds and colours.
    static MerchantEntrance Door(GameObject shop, string name, Vector3 at, float facing, bool exit)
    {
        var go = Child(shop, name, at);
        go.transform.localRotation = Quaternion.Euler(0f, facing, 0f);
        var leaf = go.AddComponent<BoxCollider>();
        leaf.center = new Vector3(0f, 1.5f, 0f); leaf.size = new Vector3(4f, 3f, 0.2f);
        Movement(go, new Vector3(0f, 4f, 0f), 100);
        var door = go.AddComponent<MerchantEntrance>();
        door.exit = exit;
        var lamp = Child(shop, name + "Light", at + Vector3.up * 3.5f);
        door.DoorLight = lamp.AddComponent<Light>();
        door.LightRenderer = lamp.AddComponent<MeshRenderer>();
        door.LightRenderer.sharedMaterial = Mat(name + "Lamp");
        door.LightRed = door.MaterialRed = Color.red;
        door.LightOrange = door.MaterialOrange = new Color(1f, 0.5f, 0f);
        door.LightGreen = door.MaterialGreen = Color.green;
        door.SFX_Scanning = door.SFX_gateOpen = door.SFX_gateClose = door.SFX_gateImpact = door.MerchantSuccess = Silence;
        door.group = Group("SFX");
        return door;
    }

    // A ScriptedMovement that goes by offset in the given steps and stops there, and comes back and stops (its points' heads
    // 1 and 2 wait for a play).
    static ScriptedMovement Movement(GameObject go, Vector3 offset, int steps)
    {
        var move = go.AddComponent<ScriptedMovement>();
        move.requireSpecialScripting = true;
        move.Points.Add(new HeadlessTransform());
        move.Points.Add(new HeadlessTransform(offset, Quaternion.identity) { steps = steps, requireActivation = true });
        move.Points.Add(new HeadlessTransform(-offset, Quaternion.identity) { steps = steps, requireActivation = true });
        return move;
    }

    // The hologram's screen (off): the canvas with MerchantSelections, its row templates (background, name, cost), the
    // scroll nub, and the lines for sale, each turning on its pickup on the floor before the merchant.
    static GameObject Hologram(GameObject shop, Vector3 at)
    {
        var screen = Child(shop, "HologramScreen", at);
        screen.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);   // facing the shop
        screen.SetActive(false);
        var canvas = Child(screen, "HologramCanvas");
        canvas.AddComponent<Canvas>();
        var sel = canvas.AddComponent<MerchantSelections>();
        sel.backgrounds = new System.Collections.Generic.List<MerchantLineSelector>();
        sel.buySound = sel.selectSound = Silence;
        sel.mixer = Group("SFX");
        sel.background = Row(canvas, "Background", -0.064f);
        sel.background.layer = LayerNumber.Interactable;   // looked at as a button
        sel.background.AddComponent<Image>();
        var line = sel.background.AddComponent<MerchantLineSelector>();
        line.sel = sel;
        sel.background.AddComponent<AudioSource>();
        var box = sel.background.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(100f, 14f, 1f);
        sel.nameText = Row(canvas, "NameText", -0.180f);
        sel.nameText.AddComponent<Text>();
        sel.costText = Row(canvas, "CostText", 0.740f);
        sel.costText.AddComponent<Text>();
        var nub = Child(canvas, "ScrollNub", new Vector3(1.184f, 0.26f, 0f));
        nub.AddComponent<RectTransform>();
        nub.AddComponent<MerchantScrollNub>().sel = sel;
        sel.selections = new[]
        {
            Selection(shop, "Shotgun Shells", 25, Pickup(shop, "HoloAmmo", new Vector3(1.6f, Down + 0.1f, 2.4f), p => p.AddComponent<Ammo>().AmmoType = StrafeMan_Controller.primaryGun.Shotgun)),
            Selection(shop, "Shield Battery", 40, Pickup(shop, "HoloBattery", new Vector3(2.2f, Down + 0.1f, 2.4f), p =>
            {
                var touch = Child(p, "PickUpTrigger").AddComponent<SphereCollider>();
                touch.radius = 1f; touch.isTrigger = true;
                p.AddComponent<Battery>();
            })),
            Selection(shop, "Blood Bag", 75, Pickup(shop, "HoloBloodbag", new Vector3(1f, Down + 0.1f, 2.4f), p =>
            {
                var bag = p.AddComponent<InventoryItem>();
                bag.ItemName = "StrafeBloodbag"; bag.Quantity = 1; bag.Description = "Blood bag";
            })),
        };
        return screen;
    }

    static GameObject Row(GameObject canvas, string name, float x)
    {
        var go = Child(canvas, name, new Vector3(x, 0.342f, 0f));
        go.AddComponent<RectTransform>();
        go.AddComponent<MerchantSelectionsText>().xPosition = x;
        return go;
    }

    static MerchantSelections.Selections Selection(GameObject shop, string name, int cost, GameObject pickup)
    {
        var e = new MerchantHoloEvents();
        UnityEventTools.AddBoolPersistentListener(e, pickup.SetActive, true);
        return new MerchantSelections.Selections { name = name, cost = cost, myEvent = e };
    }

    // A pickup the shop holds off until its line is bought.
    static GameObject Pickup(GameObject shop, string name, Vector3 at, System.Action<GameObject> make)
    {
        var go = Child(shop, name, at);
        go.SetActive(false);
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        go.AddComponent<Rigidbody>().isKinematic = true;
        make(go);
        return go;
    }

    static BoxCollider Box(GameObject shop, string name, Vector3 center, Vector3 size)
    {
        var box = Child(shop, name, center).AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    // A trigger on the shop's floor (its box standing on the spot) that answers the player only, and stays.
    static PlayerTrigger Trigger(GameObject shop, string name, Vector3 at, Vector3 size)
    {
        var go = Child(shop, name, at);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true; box.center = new Vector3(0f, size.y / 2, 0f); box.size = size;
        var trigger = go.AddComponent<PlayerTrigger>();
        trigger.DestroySelf = false;
        return trigger;
    }

    // `goto` the unlock terminal's computer or a line of the hologram: the player on the shop's floor 1.2 m before it, looking at it.
    public static bool StandBefore(GameObject go)
    {
        if (go.GetComponent<MerchantComputer>() == null && go.GetComponent<MerchantLineSelector>() == null) return false;
        var player = StrafeMan_Controller.playerComponent;
        var aim = go.GetComponent<Collider>().bounds.center;
        var front = go.transform.TransformVector(Vector3.forward);
        front = new Vector3(front.x, 0f, front.z).normalized;
        var eye = Quaternion.LookRotation(-front) * player.transform.InverseTransformPoint(player.myCamera.transform.position);   // as he will face it
        var stand = aim + front * 1.2f - eye;
        RaycastHit floor;
        if (Physics.Raycast(aim + front * 1.2f, Vector3.down, out floor, eye.y + 1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) stand.y = floor.point.y;
        var look = aim - stand - eye;
        player.SetPosition(stand);
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
        return true;
    }
}
