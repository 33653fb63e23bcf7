// The merchants' shops of the canyon and the cave (Burbs), built from the real classes as the merchant's prefab would hold
// it: two glass cases with their signs (MerchantItemSelect, on the buttons' layer 12), lights and buy zones, filled by
// MerchantItemSpawner (the zone's teleporter part first) when the level is done; the merchant behind them
// (Merchant_Controller, who cowers and flees once hurt, CosmoAttackListener; in the canyon CanyonItemThrow, which throws
// a bought item out); his glass door (MerchantTriggers, a fade door that lets the player in while he is happy) in the
// shop's glass front, with side walls to the room's wall; his two turrets (Turret_Controller_Merchant), kept off until
// his ambush turns them on; and the way out for a robber shut in behind the counter, on the shop's back wall: the
// canyon's CanyonMerchantUnlockExit (its screen, and the door's animator it forces open) or the cave's BurbsDoorUnlock
// button. The cave shop adds what its sign's code reads: a hammer tween over each case (knocks a bought item out),
// a hinge on each case, and the steal area behind the counter (items there are taken by walking to them). The canyon
// generator names a merchant (LevelGeoGeneratorCanyon.MerchantIndex) but lays no room for him, nor does the cave's
// (LevelGeoGeneratorCaveTwo.MerchantIndex, read by nothing), so the start hangs the shop by the zone's start room's east
// wall.
using UnityEngine;
using static FirstScene;

public static class CanyonMerchant
{
    // The shop's depth from its front (the glass, the door) to the room's east wall, and its half width along that wall.
    const float Depth = 3.35f, HalfWidth = 2.4f;

    public static void Build(LevelNode1 room, MerchantItemSpawner.zoneNames zone = MerchantItemSpawner.zoneNames.Canyon)
    {
        bool burbs = zone == MerchantItemSpawner.zoneNames.Burbs;
        var bounds = room.GetComponent<BoxCollider>();   // the room's middle and floor, moved with its pivot if the room was pivoted first
        var shop = Child(room.gameObject, zone + "Merchant", new Vector3(bounds.center.x + bounds.size.x / 2 - 0.25f - Depth, bounds.center.y - bounds.size.y / 2, bounds.center.z));
        shop.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);   // against the east wall, facing the room
        var spawner = shop.AddComponent<MerchantItemSpawner>();
        spawner.zone = zone;
        spawner.buySound = spawner.failSound = EnemyPrefabs.Silence;

        var merchant = EnemyPrefabs.Build(typeof(Merchant_Controller), Vector3.zero, 50f, zone + "MerchantMan");
        merchant.transform.SetParent(shop.transform, false);
        merchant.transform.localPosition = new Vector3(0f, 0f, -2.4f);
        var listener = merchant.AddComponent<CosmoAttackListener>();
        if (!burbs) merchant.AddComponent<CanyonItemThrow>();
        merchant.SetActive(true);
        spawner.merchant = merchant;

        // The glass front: the door in its middle, glass on either side of it and over it up to the ceiling, and the side
        // walls back to the room's wall, so that a player behind the counter leaves by the door alone.
        var door = Child(shop, "MerchantDoor");
        door.AddComponent<MeshRenderer>().sharedMaterial = Mat("MerchantGlass");
        door.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_TintColor", Color.white);
        var pane = door.AddComponent<BoxCollider>();
        pane.center = new Vector3(0f, 1.5f, 0f); pane.size = new Vector3(2f, 3f, 0.2f);
        var triggers = door.AddComponent<MerchantTriggers>();
        triggers.animationStyle = MerchantTriggers.AnimStyle.Fade;
        if (burbs) triggers.zoneMusic = MusicController.Zone.Cave;   // the prefab's own: no src code sets the player's zone to the cave
        spawner.door = triggers;
        float side = (HalfWidth - 1f) / 2f + 1f;
        Wall(shop, "ShopGlass0", new Vector3(-side, 3f, 0f), new Vector3(HalfWidth - 1f, 6f, 0.2f));
        Wall(shop, "ShopGlass1", new Vector3(side, 3f, 0f), new Vector3(HalfWidth - 1f, 6f, 0.2f));
        Wall(shop, "ShopGlassOverDoor", new Vector3(0f, 4.5f, 0f), new Vector3(2f, 3f, 0.2f));
        Wall(shop, "ShopWall0", new Vector3(-HalfWidth - 0.1f, 3f, -Depth / 2), new Vector3(0.2f, 6f, Depth));
        Wall(shop, "ShopWall1", new Vector3(HalfWidth + 0.1f, 3f, -Depth / 2), new Vector3(0.2f, 6f, Depth));

        int n = 2;
        spawner.Nodes = new GameObject[n]; spawner.Signs = new MerchantItemSelect[n]; spawner.ItemCases = new GameObject[n];
        spawner.Lights = new GameObject[n]; spawner.BuyZones = new PlayerTrigger[n];
        if (burbs) spawner.Hammers = new DG.Tweening.DOTweenAnimation[n];
        for (int i = 0; i < n; i++)
        {
            float x = i == 0 ? -1.7f : 1.7f;
            var glass = Child(shop, "ItemCase" + i, new Vector3(x, 0f, 0.35f));
            var box = glass.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.6f, 0f); box.size = new Vector3(1f, 1.2f, 0.5f);
            if (burbs) glass.AddComponent<HingeJoint>();   // its lid, which a bought item knocked down by the hammer swings
            spawner.ItemCases[i] = glass;
            spawner.Nodes[i] = Child(shop, "ItemNode" + i, new Vector3(x, 1.75f, 0.35f));   // an item (1 m across) clear of its case
            var sign = Child(shop, "MerchantSign" + i, new Vector3(x, 0f, 0.65f));   // on the floor, its face 1.3 m up: `goto` stands on its floor, looking at its face
            sign.layer = LayerNumber.Interactable;
            var signBox = sign.AddComponent<BoxCollider>();
            signBox.center = new Vector3(0f, 1.3f, 0f); signBox.size = new Vector3(0.9f, 1.2f, 0.1f); signBox.isTrigger = true;
            sign.AddComponent<UnityEngine.UI.Text>();
            spawner.Signs[i] = sign.AddComponent<MerchantItemSelect>();
            var lights = Child(shop, "CaseLights" + i, new Vector3(x, 2.2f, 0.35f));
            Child(lights, "Light").AddComponent<Light>().intensity = 3f;
            spawner.Lights[i] = lights;
            var buy = Child(shop, "BuyZone" + i, new Vector3(x, 0f, 1.9f));
            var zoneBox = buy.AddComponent<BoxCollider>();
            zoneBox.isTrigger = true; zoneBox.center = new Vector3(0f, 1f, 0f); zoneBox.size = new Vector3(3f, 2f, 2.5f);
            spawner.BuyZones[i] = buy.AddComponent<PlayerTrigger>();
            spawner.BuyZones[i].DestroySelf = false;
            if (burbs)   // the hammer over the case, its swing a turn down onto the case's lid
            {
                var hammer = Child(shop, "Hammer" + i, new Vector3(x, 2.6f, 0.35f));
                hammer.SetActive(false);   // its tween is made as it wakes, from the values set here
                var swing = spawner.Hammers[i] = hammer.AddComponent<DG.Tweening.DOTweenAnimation>();
                swing.animationType = DG.Tweening.DOTweenAnimationType.LocalRotate;
                swing.endValueV3 = new Vector3(90f, 0f, 0f); swing.duration = 0.1f; swing.autoPlay = false; swing.autoKill = false;
                hammer.SetActive(true);
            }
        }
        if (burbs)   // behind the counter: there the cases' items are taken by walking to them
        {
            var steal = Child(shop, "StealArea", new Vector3(0f, 0f, -Depth / 2));
            var stealBox = steal.AddComponent<BoxCollider>();
            stealBox.isTrigger = true; stealBox.center = new Vector3(0f, 1f, 0f); stealBox.size = new Vector3(2f * HalfWidth, 2f, Depth - 0.2f);
            spawner.stealArea = steal.AddComponent<PlayerTrigger>();
            spawner.stealArea.DestroySelf = false;
        }

        // His guard: two turrets in the shop's front corners, off (active, their tree never needed) until the ambush.
        var turrets = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            turrets[i] = EnemyPrefabs.WalkingTurret(typeof(Turret_Controller_Merchant), Vector3.zero);
            turrets[i].name = "MerchantTurret" + i;
            turrets[i].transform.SetParent(shop.transform, false);
            turrets[i].transform.localPosition = new Vector3(i == 0 ? -1.8f : 1.8f, 0f, -0.7f);
            turrets[i].GetComponent<Turret_Controller_Merchant>().Activated = true;
        }
        listener.ObjectsToToggleOn = turrets;
        listener.MerchantDoor = door;
        listener.DoorsToOpen = new Animator[0]; listener.MovementToTrigger = new ScriptedMovement[0];
        listener.TweensToTrigger = new DG.Tweening.DOTweenAnimation[0]; listener.Turrets = new BehaviorDesigner.Runtime.BehaviorTree[0];
        listener.TextureAnimatorsToActivate = new textureAnimator[0]; listener.collidersToDisable = new Collider[0];
        listener.OtherAnimatorsToTrigger = new Animator[0];

        // The robber's way out, on the back wall (more than 5 m from the signs' buyers, whose Interact would use up the
        // cave's one-press button): the door made happy again (and robbed), so that it opens to the player by it.
        var exit = Child(shop, "MerchantExit", new Vector3(-1.3f, 1.4f, -Depth + 0.05f));
        exit.SetActive(false);
        exit.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
        if (burbs)
        {
            var press = exit.AddComponent<DG.Tweening.DOTweenAnimation>();   // pushed in a little
            press.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
            press.endValueV3 = exit.transform.localPosition - Vector3.forward * 0.04f; press.duration = 0.2f; press.autoPlay = false; press.autoKill = false;
            var button = exit.AddComponent<BurbsDoorUnlock>();
            button.door = triggers;
            button.BurbsMerchant = true;
            button.buttonAudio = button.buttonSuccessAudio = EnemyPrefabs.Silence;
        }
        else
        {
            var unlock = exit.AddComponent<CanyonMerchantUnlockExit>();
            unlock.exitDoor = triggers;
            unlock.exitScreen = Child(exit, "ExitScreen", new Vector3(0f, 0f, 0.06f)).AddComponent<MeshRenderer>();
            unlock.exitScreen.sharedMaterial = Mat("MerchantExitScreen");
            door.AddComponent<Animator>().runtimeAnimatorController = ForcedOpen();
        }
        exit.SetActive(true);
    }

    static void Wall(GameObject shop, string name, Vector3 center, Vector3 size)
    {
        Child(shop, name, center).AddComponent<BoxCollider>().size = size;
    }

    // The door's animator as the exit reads it: shut until "ForceOpen" (the fade door's pane itself fades by
    // MerchantTriggers, the animator's "Open" and "Speed" left to doors of the animator style).
    static UnityEditor.Animations.AnimatorController ForcedOpen()
    {
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("ForceOpen", AnimatorControllerParameterType.Bool);
        var sm = c.layers[0].stateMachine;
        var shut = LevelEconomy.State(sm, "Shut", 1f);
        var open = LevelEconomy.State(sm, "ForcedOpen", 0.5f);
        shut.AddTransition(open).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "ForceOpen");
        return c;
    }
}
