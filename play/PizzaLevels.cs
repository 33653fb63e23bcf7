// Pete's levels joined to the start: the pizza hands the player's prefab holds (asleep until picked up in the hub), with
// their bag animation's five phases; Pete's door in the hub (DoorOpenFlag, door_when_open); the hub's PeteLoader on the
// hub's root with its loading and mutator screens, the "Teleporter Trigger" it turns off, the perk monitor and the
// directional light it turns back on; level 26's pizza generator with Pete's prefab, and its entrance (start) room:
// "PizzaStart", the PizzaExitController with the pizza cutter and exit door, the ingredient deposits and the oven.
using System.Collections.Generic;
using UnityEngine;
using static MiniGameScenes;

public static class PizzaLevels
{
    public const int FirstLevel = 26;
    static readonly string[] HandsSounds = { "T_TossBagIntoHand", "T_PullingTopOfBag", "T_PullingAtSidesOfBag", "T_ClappingTheBag", "T_ScissorsWithBowlPour" };
    static bool s_Furnished;
    static PizzaLevels() { Engine.ResetHooks += () => s_Furnished = false; }

    // The hands' sounds, and the rooms of Pete's levels: the entrance (start) room's pieces, the end room's gate.
    public static void Register()
    {
        foreach (var n in HandsSounds) { var name = n; Resources.HostAssets["AudioClips/" + n] = () => Clip(name); }
        if (s_Furnished) return;
        s_Furnished = true;
        LevelRooms.Furnish("Start", room =>
        {
            if (PetesLevel) Entrance(room.transform);
        });
        // The generator grows the level off the start room's one doorway, trying each room in turn until it joins: the end
        // room is entered through an 8x gate only the big room has, so it never closes that one way out.
        LevelRooms.Furnish("End", room => { if (PetesLevel) room.transform.Find("Door 4x4 S").name = "Door 8x8 S"; });
        LevelRooms.Furnish("Big Room", room => { if (PetesLevel) room.transform.Find("Door 4x4 E").name = "Door 8x8 E"; });
    }

    static bool PetesLevel { get { return ZoneLevels.OwnLevel && LevelGenManager.CurrentLevel >= FirstLevel; } }

    // What the game scene holds for Pete: called as the hub is built, the game's level generator already in the scene.
    public static void Join(GameObject player)
    {
        var hub = ModeScenes.Hub().transform;
        var hands = HubGames.HeldWeapon(player, "PizzaHands");
        if (hands != null)
        {
            hands.AddComponent<Animator>().runtimeAnimatorController = HandsController();
            hands.AddComponent<PizzaHandsController>();
        }
        var pickup = Go("PizzaHandsPickup");
        pickup.transform.position = hub.position + new Vector3(-15f, 1f, -4f);
        var item = pickup.AddComponent<InventoryItem>();
        item.ItemName = "PizzaHands";
        item.Quantity = 1;
        item.switchToWeapon = true;
        item.usingIcarusRail = false;
        item.Description = "";

        // Pete's door on the hub's west wall: the door tweens open, its flag's light comes on, its open sound plays.
        var door = Go("PetesDoor");
        door.transform.position = hub.position + new Vector3(-19f, 1.5f, -4f);
        door.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3f, 2f);
        Tween(door, new Vector3(0f, 3f, 0f));
        var flag = Go("DoorOpenFlag", door.transform);
        Go("DoorOpenLight", flag.transform).SetActive(false);
        var open = Go("door_when_open", door.transform);
        Tween(open, Vector3.zero);
        open.AddComponent<AudioSource>().clip = Clip("DoorOpen");

        // The teleporter's trigger that the loader turns off while Pete plays, the perk monitor and the light it turns back on.
        var teleporter = Object.FindObjectOfType<teleportActions>();
        var trigger = Go("Teleporter Trigger");
        trigger.transform.position = teleporter.transform.position;
        teleporter.transform.SetParent(trigger.transform, true);
        var monitor = Go("perk monitor", hub);
        monitor.transform.position = hub.position + new Vector3(16f, 2f, 0f);
        var light = Go("Directional Light");
        light.transform.position = hub.position + new Vector3(0f, 10f, 0f);
        light.AddComponent<Light>().type = LightType.Directional;

        var loader = hub.gameObject.AddComponent<PeteLoader>();
        loader.LoadingScreen = Go("PeteLoadingScreen", Kept(PrefabHolder("PeteLoadingScreen prefab"), hub));
        Img("Loading", loader.LoadingScreen.transform);
        loader.MutatorScreen = Go("MutatorScreen", Kept(PrefabHolder("MutatorScreen prefab"), hub));

        // Pete's levels: the pizza generator with Pete's prefab, laying its rooms off the start room that stays.
        var gen = LevelGenManager.TheLevelGenManager;
        gen.Hub = hub.gameObject;   // the scene's hub, which the loader keeps through Pete's level and lights again after it
        for (int level = FirstLevel; level <= gen.GeoGenerator.Length; level++)
        {
            var geo = gen.GeoGenerator[level - 1] as LevelGeoGeneratorPizza;
            if (geo == null) continue;
            var pete = BuildPizzaMan(Vector3.zero, Kept(PrefabHolder("PizzaMan prefab"), gen.transform));
            pete.myCamera.gameObject.AddComponent<SECTR_CullingCamera>();   // the level's occlusion check culls from his camera
            pete.GetComponentInChildren<PizzaDialogue>(true).PizzaCutterDialogue = Lines("PETE_CUTTER");
            geo.pizzaman = pete.gameObject;
            geo.StartPreviouslyExists = true;
            geo.TotalRooms = LevelRooms.RoomCount - 1;   // nor the dead-end closet, which would close the start room's way out
            geo.DoorsToReset = new List<DoorWay1>();
            geo.RoomMin = 3;
            geo.RoomMax = 5;
        }
    }

    // The entrance room of Pete's level (its first placed room, the start room): Pete's spot facing the doorway (north), the
    // pizza cutter that the room's PizzaExitController shows once the level is done, the four ingredient deposits and the
    // oven before him, and the exit door shut across the doorway until the cutter is taken.
    static void Entrance(Transform room)
    {
        FirstScene.Child(room.gameObject, "PizzaStart", new Vector3(0f, 0.1f, 0f));
        var exit = Go("PizzaEntrance", room).AddComponent<PizzaExitController>();
        exit.PizzaCutter = Go("PizzaCutter", room);
        exit.PizzaCutter.transform.localPosition = new Vector3(0f, 0.5f, -3f);
        exit.PizzaCutter.AddComponent<SphereCollider>().isTrigger = true;
        exit.PizzaCutter.AddComponent<PizzaItem>().ItemType = PizzaItem.Types.PizzaCutter;
        exit.Weapons = new[] { Go("CutterRack", room), Go("MachinegunRack", room) };
        var door = Go("PizzaExitDoor", room);
        door.transform.localPosition = new Vector3(0f, 2f, 5.9f);
        door.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.2f);
        exit.ExitDoor = Tween(door, new Vector3(0f, 4f, 0f));
        var types = new[] { PizzaItem.Types.Toppings, PizzaItem.Types.Cheese, PizzaItem.Types.Sauce, PizzaItem.Types.Crust };
        for (int i = 0; i < 4; i++)
        {
            var deposit = BuildDeposit(Vector3.zero, 3, PizzaItemPrefab(types[i]));
            deposit.name = types[i] + "Deposit";
            deposit.transform.SetParent(room, false);
            deposit.transform.localPosition = new Vector3(-0.9f + 0.6f * i, 1.7f, 2f);
        }
        var oven = BuildOven(Vector3.zero);
        oven.transform.SetParent(room, false);
        oven.transform.localPosition = new Vector3(0f, 1.7f, 4f);
    }

    static DG.Tweening.DOTweenAnimation Tween(GameObject go, Vector3 by)
    {
        var t = go.AddComponent<DG.Tweening.DOTweenAnimation>();
        t.autoPlay = false;
        t.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
        t.isRelative = true;
        t.endValueV3 = by;
        t.duration = 1f;
        t.CreateTween();   // from the fields set, as the scene's data has them on waking
        return t;
    }

    // A prefab holder kept through level unloads under what holds it in the game scene.
    static Transform Kept(Transform holder, Transform under) { holder.SetParent(under, false); return holder; }

    static UnityEngine.UI.Image Img(string name, Transform parent) { return Go(name, parent).AddComponent<UnityEngine.UI.Image>(); }

    // The hands' animator: each press sets the next phase (1 to 4) and its clip calls LeaveAnim as it ends.
    static UnityEditor.Animations.AnimatorController HandsController()
    {
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Phase", AnimatorControllerParameterType.Int);
        c.AddParameter("NextPhase", AnimatorControllerParameterType.Trigger);
        var sm = c.layers[0].stateMachine;
        var from = sm.AddState("Hold");
        from.motion = new AnimationClip { name = "Hold", length = 1f, wrapMode = WrapMode.Loop };
        for (int phase = 1; phase <= 4; phase++)
        {
            var s = sm.AddState("Phase" + phase);
            s.motion = new AnimationClip { name = "Phase" + phase, length = 1f, events = new[] { new AnimationEvent { functionName = "LeaveAnim", time = 1f } } };
            from.AddTransition(s).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "NextPhase");
            from = s;
        }
        return c;
    }

    // Pete's side for the host's status line: his HUD (health, hunger, bags, ammo, the meters), weapon, and the dialogue.
    public static void Status()
    {
        var pete = PizzaManController.ThePizzaMan;
        if (pete == null) return;
        var d = pete.Dialogue;
        System.Console.WriteLine("  pete: at " + pete.transform.position + ", health " + pete.HealthText.text + ", hunger " + pete.Hunger.ToString("0.0") + ", bags " + pete.BagsText.text +
                                 ", ammo " + pete.AmmoText.text + ", weapon " + pete.Events.CurrentWeaponName.Get() + ", toppings " + pete.Toppings + ", cheese " + pete.Cheese + ", sauce " + pete.Sauce + ", crust " + pete.Crust +
                                 (pete.Paused ? ", paused" : "") + (d != null && d.DialogueGroup.activeSelf ? ", says: " + d.DialogueText.text : ""));
    }
}
