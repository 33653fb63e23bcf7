// What the player works by looking and Interact, as the prefabs hold it, built by the host from the real classes: the
// hub's mod machine's buttons (its slots, seed digits and page arrows, each a StrafeButton on layer 12 laid out on the
// machine's face), a level's save tube (tube centre, door, the trigger that lets the player in, its opening) and its
// terminal, and where `goto` stands the player to use one of them or a shortcut teleporter's socket.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public static class HubMachines
{
    // The slots of each page in two rows of five, the seed digits in a row under page 3's slots, the arrows at the sides;
    // the face looks along -X (towards the hub's middle). Pressed, a slot toggles its modifier (the seed slot the seed and
    // its digits), a digit counts up, an arrow turns the page; looked at, it grows and shows its title.
    public static void Buttons(ModMachine machine)
    {
        foreach (var type in machine.GetComponentsInChildren<ModType>(true))
        {
            var go = type.gameObject;
            int i = go.transform.GetSiblingIndex();
            bool digit = go.name.StartsWith("SeedDigit");
            go.transform.localPosition = digit ? new Vector3(-0.3f, 0.45f, -0.875f + 0.25f * (i - 5)) : new Vector3(-0.3f, i < 5 ? 1.05f : 0.65f, -1f + 0.5f * (i % 5));
            type.Title = digit ? "Seed" : type.Mod.ToString();   // the keys its hover shows
            type.Description = "";
            var button = Button(go, digit ? new Vector3(0.1f, 0.2f, 0.2f) : new Vector3(0.1f, 0.35f, 0.4f));
            if (digit) button.OnPressedEvent.AddListener(() => machine.IncrementSeed(go));
            else if (type.Mod == LevelGenManager.RunMod.Seed) button.OnPressedEvent.AddListener(() => machine.ToggleSeed(go));
            else button.OnPressedEvent.AddListener(() => machine.ToggleMod(go));
            button.OnSelectedEvent.AddListener(() => { if (digit) machine.HoverOverSeed(go); else machine.HoverOver(go); });
            button.OnDeselectedEvent.AddListener(() => { if (digit) machine.HoverOffSeed(go); else machine.HoverOff(go); });
        }
        machine.PageBack.transform.localPosition = new Vector3(-0.3f, 0.85f, -1.6f);
        machine.PageForward.transform.localPosition = new Vector3(-0.3f, 0.85f, 1.6f);
        Button(machine.PageBack, new Vector3(0.1f, 0.3f, 0.3f)).OnPressedEvent.AddListener(() => machine.SetPageRelative(-1));
        Button(machine.PageForward, new Vector3(0.1f, 0.3f, 0.3f)).OnPressedEvent.AddListener(() => machine.SetPageRelative(1));
    }

    static StrafeButton Button(GameObject go, Vector3 size)
    {
        go.layer = LayerNumber.Interactable;
        var col = go.AddComponent<BoxCollider>();
        col.isTrigger = true; col.size = size;
        var button = go.AddComponent<StrafeButton>();
        button.OnPressedEvent = new UnityEvent(); button.OnSelectedEvent = new UnityEvent(); button.OnDeselectedEvent = new UnityEvent();
        return button;
    }

    // The save tube at a level's end: its floor, its walls and roof, the door across its mouth (down 2.8 m when open, the only
    // way in), the tube centre the player
    // is drawn to (looking out along its forward), the trigger inside that lets him in, and the opening that the terminal
    // starts (1 s). Entered, it quick-saves and goes back to the menu.
    public static void SaveTube(GameObject go)
    {
        var tube = go.AddComponent<SaveTubeController>();
        tube.isExit = true;
        tube.ContingentColliders = new Collider[0];
        tube.OpenDoor = tube.CloseDoor = tube.DoorFinished = EnemyPrefabs.Silence;
        Child(go, "Floor", new Vector3(0f, -0.25f, 1f)).AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 4f);   // and its landing before the door
        tube.Door = Child(go, "TubeDoor", new Vector3(0f, 1.4f, 1f)).transform;
        tube.Door.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2.8f, 0.1f);
        foreach (var wall in new[] { new { at = new Vector3(0f, 1.4f, -1f), size = new Vector3(2f, 2.8f, 0.1f) }, new { at = new Vector3(-1f, 1.4f, 0f), size = new Vector3(0.1f, 2.8f, 2f) },
            new { at = new Vector3(1f, 1.4f, 0f), size = new Vector3(0.1f, 2.8f, 2f) }, new { at = new Vector3(0f, 2.85f, 0f), size = new Vector3(2f, 0.1f, 2f) } })
            Child(go, "TubeWall", wall.at).AddComponent<BoxCollider>().size = wall.size;
        tube.TubeCenter = Child(go, "TubeCenter", Vector3.zero);
        tube.Stage_4_3 = Child(go, "Stage_4_3", Vector3.zero);
        tube.Stage_4_3.SetActive(false);
        var trigger = Child(go, "TubeTrigger", new Vector3(0f, 1f, 0f));
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        trigger.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1.5f);
        var enter = trigger.AddComponent<PlayerTrigger>();
        enter.OptionalEvent = new UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(enter.OptionalEvent, tube.PlayerEnter);   // prefab data: the copy calls its own tube
        enter.OptionalExitEvent = new UnityEvent();
        tube.StartTrigger = Child(go, "TubeAnim", Vector3.zero).AddComponent<TimedEvent>();
        tube.StartTrigger.ReachedTime = new UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(tube.StartTrigger.ReachedTime, tube.AnimComplete);
    }

    // The tube a quick save's load puts in the level's start room: the same tube as an entrance, where the load stands the
    // player; it holds him until the level is built, then opens. Its door's collider is contingent (an entrance turns it off).
    public static void LoadTube(GameObject go)
    {
        SaveTube(go);
        var tube = go.GetComponent<SaveTubeController>();
        tube.isExit = false;
        tube.isEntrance = true;
        tube.ContingentColliders = new Collider[] { tube.Door.GetComponent<BoxCollider>() };
        // Its floor under the tube alone and 0.15 m low: the start rooms' tubes lean up to 8 degrees (the canyon's), and the
        // engine stand-in's box, axis-aligned, would rise over the centre the player is put at and let him through.
        var floor = go.transform.Find("Floor");
        floor.localPosition = new Vector3(0f, -0.4f, 0f);
        floor.GetComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 2f);
    }

    // The tube's terminal: the screen the player looks at (layer 12); pressed, it opens the tube (LevelGenManager joins them).
    public static void SaveTerminal(GameObject go)
    {
        Button(go, Vector3.one);
    }

    // `goto` a mod machine button, a shortcut teleporter's socket or a save terminal: the player stands 1.2 m before it on
    // the side it is used from (a terminal: its tube's side), looking at it; a save tube: on its landing 2.2 m before its
    // centre, looking in (false for anything else).
    public static bool StandBefore(GameObject go)
    {
        var machine = go.GetComponentInParent<ModMachine>();
        var tube = go.transform.parent != null ? go.transform.parent.GetComponentInChildren<SaveTubeController>() : null;
        Vector3 front;
        float away = 1.2f;
        if (machine != null && go != machine.gameObject) front = -machine.transform.right;
        else if (go.transform.Find("Piece") != null && go.transform.Find("Piece").GetComponent<TeleporterShortcutControl>() != null) front = go.transform.forward;
        else if (go.GetComponent<SaveTubeController>() != null) { front = go.transform.TransformVector(Vector3.forward).normalized; away = 2.2f; }   // a mirrored room's scale turns it
        else if (tube != null && go.GetComponent<StrafeButton>() != null) front = Vector3.ProjectOnPlane(tube.transform.position - go.transform.position, Vector3.up).normalized;
        else return false;
        var player = StrafeMan_Controller.playerComponent;
        var aim = go.GetComponent<SaveTubeController>() != null ? go.transform.position : go.GetComponent<Collider>().bounds.center;
        var eye = player.myCamera.transform.position - player.transform.position;
        var stand = aim + front * away - (away > 2f ? Vector3.zero : eye);
        RaycastHit floor;   // on the floor below, if there is one within reach
        if (away < 2f && Physics.Raycast(aim + front * away, Vector3.down, out floor, eye.y + 0.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) stand.y = floor.point.y;
        var look = aim - stand - eye;
        player.SetPosition(stand);
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
        return true;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
