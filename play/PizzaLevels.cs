// Pete's levels joined to the start: the pizza hands the player's prefab holds (asleep until picked up in the hub), with
// their bag animation's five phases; Pete's door in the hub (DoorOpenFlag, door_when_open); the hub's PeteLoader on the
// hub's root with its loading and mutator screens, the "Teleporter Trigger" it turns off, the perk monitor and the
// directional light it turns back on; level 26's pizza generator with Pete's prefab, and its entrance (start) room:
// "PizzaStart", the PizzaExitController with the pizza cutter and exit door, the ingredient deposits and the oven; Pete's
// exit room (its own scene): the exit of level 26, whose trigger builds level 27 on from it, and level 27's sealed copy
// with the rubble and the bag check.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static MiniGameScenes;

public static class PizzaLevels
{
    public const int FirstLevel = 26;
    public const string ExitScene = "Room Pete Exit";
    static readonly string[] HandsSounds = { "T_TossBagIntoHand", "T_PullingTopOfBag", "T_PullingAtSidesOfBag", "T_ClappingTheBag", "T_ScissorsWithBowlPour" };
    static bool s_Furnished;
    static PizzaLevels() { Engine.ResetHooks += () => s_Furnished = false; }

    // The hands' sounds, Pete's exit room's scene, and the pieces of his entrance (start) room.
    public static void Register()
    {
        foreach (var n in HandsSounds) { var name = n; Resources.HostAssets["AudioClips/" + n] = () => Clip(name); }
        if (!SceneManager.BuildScenes.Contains(ExitScene)) SceneManager.BuildScenes.Add(ExitScene);
        SceneManager.SceneBuilders[ExitScene] = ExitRoom;
        if (s_Furnished) return;
        s_Furnished = true;
        LevelRooms.Furnish("Start", room =>
        {
            if (PetesLevel) Entrance(room.transform);
        });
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
        var light = Go("Directional Light", hub);   // kept with the hub through Pete's levels
        light.transform.position = hub.position + new Vector3(0f, 10f, 0f);
        light.AddComponent<Light>().type = LightType.Directional;

        var loader = hub.gameObject.AddComponent<PeteLoader>();
        loader.LoadingScreen = Go("PeteLoadingScreen", Kept(PrefabHolder("PeteLoadingScreen prefab"), hub));
        Img("Loading", loader.LoadingScreen.transform);
        loader.MutatorScreen = Go("MutatorScreen", Kept(PrefabHolder("MutatorScreen prefab"), hub));

        // Pete's levels: the pizza generator with Pete's prefab, laying its rooms off the start room that stays.
        var gen = UnityEngine.Object.FindObjectOfType<LevelGenManager>();   // the scene's (edit mode runs no Awake to set TheLevelGenManager)
        gen.Hub = hub.gameObject;   // the scene's hub, which the loader keeps through Pete's level and lights again after it
        for (int level = FirstLevel; level <= gen.GeoGenerator.Length; level++)
        {
            var geo = gen.GeoGenerator[level - 1] as LevelGeoGeneratorPizza;
            if (geo == null) continue;
            var pete = BuildPizzaMan(Vector3.zero, Kept(PrefabHolder("PizzaMan prefab"), gen.transform));
            pete.myCamera.gameObject.AddComponent<SECTR_CullingCamera>();   // the level's occlusion check culls from his camera
            var lines = pete.GetComponentInChildren<PizzaDialogue>(true);
            lines.PizzaCutterDialogue = Lines("PETE_CUTTER");
            lines.EndOfLevel1Dialogue = Lines("PETE_LEVEL_END");   // the exit room, level 27 built on
            lines.EndOfLevel2Dialogue = Lines("PETE_RUBBLE");      // the sealed exit room's rubble
            geo.pizzaman = pete.gameObject;
            geo.StartPreviouslyExists = true;
            // Level 26 lays the exit room on the entrance room; level 27 starts from the kept exit room (its scene's room from
            // before) and lays one room on it, drawn among those standing: the kept entrance, redrawn as it never joins (its
            // start doorway), or the scene's new copy, sealed.
            // The exit room is each level's end and only candidate scene (a class B room, never counted used: always drawn).
            int exit = SceneManager.BuildScenes.IndexOf(ExitScene);
            geo.startingNode = level == FirstLevel ? LevelRooms.StartScene : exit;
            geo.endingNode = exit;   // the end room, where the level's save tube goes
            geo.TotalRooms = 0;
            geo.singleLevelAdditions = new[] { exit };
            geo.FirstPassCount = geo.SecondPassCount = 0;
            geo.DoorsToReset = new List<DoorWay1>();
            geo.RoomMin = 1;
            geo.RoomMax = 2;
        }
    }

    // The entrance room of Pete's level (its first placed room, the start room): its doorway (north) a start doorway, which
    // only an exit room's end doorway joins, so the kept entrance never joins level 27; Pete's spot facing it, the
    // pizza cutter that the room's PizzaExitController shows once the level is done, the four ingredient deposits and the
    // oven before him, and the exit door shut across the doorway until the cutter is taken.
    static void Entrance(Transform room)
    {
        FirstScene.Child(room.gameObject, "PizzaStart", new Vector3(0f, 0.1f, 0f));
        Doorway(room, "N", typeof(Doorway1_StartDoor));   // its way out: the exit room joins it by its end doorway, nothing else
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

    // Pete's exit room, as its scene holds it (away until the generator lays it): in by its south doorway (an end doorway),
    // on by its north doorway (a start doorway, which level 27 grows from). Its PizzaExitController:
    // the entrance and hallway doors behind, the exit door and the hallway beyond it, the trigger that builds the next level,
    // the spot past the exit door that enters it, and, for a sealed copy, the trigger that shuts the way back and the rubble
    // with Pete's line as he approaches it and the bag check at it.
    static void ExitRoom()
    {
        var room = LevelRooms.BuildRoom("Pete Exit", 12f, 16f, "SN", LevelNode1.NodeClass.B).transform;
        room.position = Vector3.down * 1000f;
        var exit = Go("PizzaExit", room).AddComponent<PizzaExitController>();
        exit.PizzaCutter = Go("ExitCutter", room);
        exit.Weapons = new[] { Go("ExitCutterRack", room), Go("ExitMachinegunRack", room) };
        exit.EntranceDoor = Tween(Door("PeteExitEntranceDoor", room, -7.9f, 0f), new Vector3(0f, 4f, 0f));
        exit.EntranceHallwayDoor = Tween(Door("PeteExitHallDoor", room, -6f, 0f), new Vector3(0f, 4f, 0f));
        exit.ExitDoor = Tween(Door("PeteExitDoor", room, 7.9f, 0f), new Vector3(0f, 4f, 0f));
        exit.ExitHallwayDoor = Tween(Door("PeteExitHallwayDoor", room, 6f, 4f), new Vector3(0f, -4f, 0f));
        Doorway(room, "S", typeof(Doorway1_EndDoor), exit.EntranceDoor.GetComponent<Collider>());
        Doorway(room, "N", typeof(Doorway1_StartDoor));
        exit.LevelGenTrigger = Trigger("LevelGenTrigger", room, 0f, exit.StartGen);
        exit.LevelGenTrigger.SetActive(false);
        Trigger("EnterLevelTrigger", room, 10f, exit.EnterLevel);
        exit.TriggerToCloseDoor = Trigger("CloseDoorTrigger", room, -4f, () => exit.EntranceDoor.DOPlayBackwards());
        exit.TriggerToCloseDoor.SetActive(false);
        exit.CaveIn = Door("Rubble", room, 7f, 0f);
        Trigger("RubbleTrigger", exit.CaveIn.transform, -5f, exit.ApproachingRubble);
        Trigger("BagCheckTrigger", exit.CaveIn.transform, -2f, exit.CheckForRolls);
        exit.CaveIn.SetActive(false);
    }

    // A doorway of the room made an end or start doorway; an end doorway's blocker, which the generator turns on as it
    // lays the room, is the door across it.
    static void Doorway(Transform room, string side, System.Type type, Collider blocker = null)
    {
        var old = room.Find("Door 4x4 " + side).GetComponentInChildren<DoorWay1>();
        var go = old.gameObject;
        var dimension = old.Dimension;
        var id = old.DoorID;
        Object.DestroyImmediate(old);
        var door = (DoorWay1)go.AddComponent(type);
        door.Dimension = dimension;
        door.DoorID = id;
        var end = door as Doorway1_EndDoor;
        if (end != null) end.ColliderReference = blocker;
    }

    static GameObject Door(string name, Transform parent, float z, float raised)
    {
        var door = Go(name, parent);
        door.transform.localPosition = new Vector3(0f, 2f + raised, z);
        door.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.2f);
        return door;
    }

    // A trigger across the room at z whose entering by Pete raises the scene's event wired to it.
    static GameObject Trigger(string name, Transform parent, float z, UnityEngine.Events.UnityAction action)
    {
        var go = Go(name, parent);
        go.transform.localPosition = new Vector3(0f, 1f, z);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 2f, 1f);
        var into = go.AddComponent<PizzaIntoLevel>();
        into.OptionalEnterEvent = new UnityEngine.Events.UnityEvent();
        into.OptionalEnterEvent.AddListener(action);
        return go;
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
