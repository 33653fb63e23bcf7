// The canyon merchant's shop, built from the real classes as his prefab would hold it: two glass cases with their signs
// (MerchantItemSelect, on the buttons' layer 12), lights and buy zones, filled by MerchantItemSpawner (zone Canyon: the
// zone's teleporter part first) when the level is done; the merchant behind them (Merchant_Controller, who cowers and
// flees once hurt, CosmoAttackListener, CanyonItemThrow, which throws a bought item out); his glass door (MerchantTriggers,
// a fade door that lets the player in while he is happy); and his two turrets (Turret_Controller_Merchant), kept off
// until his ambush turns them on. The canyon generator names a merchant (LevelGeoGeneratorCanyon.MerchantIndex) but
// lays no room for him, so the start hangs the shop in the canyon start room's south half.
using UnityEngine;
using static FirstScene;

public static class CanyonMerchant
{
    public static void Build(LevelNode1 room)
    {
        var shop = Child(room.gameObject, "CanyonMerchant", new Vector3(4.5f, 0f, 0f));
        shop.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);   // against the east wall, facing the room
        var spawner = shop.AddComponent<MerchantItemSpawner>();
        spawner.zone = MerchantItemSpawner.zoneNames.Canyon;
        spawner.buySound = spawner.failSound = EnemyPrefabs.Silence;

        var merchant = EnemyPrefabs.Build(typeof(Merchant_Controller), Vector3.zero, 50f, "CanyonMerchantMan");
        merchant.transform.SetParent(shop.transform, false);
        merchant.transform.localPosition = new Vector3(0f, 0f, -1.1f);
        var listener = merchant.AddComponent<CosmoAttackListener>();
        merchant.AddComponent<CanyonItemThrow>();
        merchant.SetActive(true);
        spawner.merchant = merchant;

        var door = Child(shop, "MerchantDoor", new Vector3(0f, 0f, -0.7f));
        door.AddComponent<MeshRenderer>().sharedMaterial = Mat("MerchantGlass");
        door.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_TintColor", Color.white);
        var pane = door.AddComponent<BoxCollider>();
        pane.center = new Vector3(0f, 1.5f, 0f); pane.size = new Vector3(5f, 3f, 0.2f);
        var triggers = door.AddComponent<MerchantTriggers>();
        triggers.animationStyle = MerchantTriggers.AnimStyle.Fade;
        spawner.door = triggers;

        int n = 2;
        spawner.Nodes = new GameObject[n]; spawner.Signs = new MerchantItemSelect[n]; spawner.ItemCases = new GameObject[n];
        spawner.Lights = new GameObject[n]; spawner.BuyZones = new PlayerTrigger[n];
        for (int i = 0; i < n; i++)
        {
            float x = i == 0 ? -1.5f : 1.5f;
            var glass = Child(shop, "ItemCase" + i, new Vector3(x, 0f, -0.2f));
            var box = glass.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.6f, 0f); box.size = new Vector3(1f, 1.2f, 0.4f);
            spawner.ItemCases[i] = glass;
            spawner.Nodes[i] = Child(shop, "ItemNode" + i, new Vector3(x, 1.5f, -0.2f));
            var sign = Child(shop, "MerchantSign" + i, new Vector3(x, 1.3f, 0.1f));
            sign.layer = 12;
            var signBox = sign.AddComponent<BoxCollider>();
            signBox.size = new Vector3(0.9f, 1.2f, 0.1f); signBox.isTrigger = true;
            sign.AddComponent<UnityEngine.UI.Text>();
            spawner.Signs[i] = sign.AddComponent<MerchantItemSelect>();
            var lights = Child(shop, "CaseLights" + i, new Vector3(x, 2.2f, -0.2f));
            Child(lights, "Light").AddComponent<Light>().intensity = 3f;
            spawner.Lights[i] = lights;
            var zone = Child(shop, "BuyZone" + i, new Vector3(x, 0f, 1.5f));
            var zoneBox = zone.AddComponent<BoxCollider>();
            zoneBox.isTrigger = true; zoneBox.center = new Vector3(0f, 1f, 0f); zoneBox.size = new Vector3(3f, 2f, 2.5f);
            spawner.BuyZones[i] = zone.AddComponent<PlayerTrigger>();
            spawner.BuyZones[i].DestroySelf = false;
        }

        // His guard: two turrets in the shop's corners, off (active, their tree never needed) until the ambush.
        var turrets = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            turrets[i] = EnemyPrefabs.WalkingTurret(typeof(Turret_Controller_Merchant), Vector3.zero);
            turrets[i].name = "MerchantTurret" + i;
            turrets[i].transform.SetParent(shop.transform, false);
            turrets[i].transform.localPosition = new Vector3(i == 0 ? -3f : 3f, 0f, -1f);
            turrets[i].GetComponent<Turret_Controller_Merchant>().Activated = true;
        }
        listener.ObjectsToToggleOn = turrets;
        listener.MerchantDoor = door;
        listener.DoorsToOpen = new Animator[0]; listener.MovementToTrigger = new ScriptedMovement[0];
        listener.TweensToTrigger = new DG.Tweening.DOTweenAnimation[0]; listener.Turrets = new BehaviorDesigner.Runtime.BehaviorTree[0];
        listener.TextureAnimatorsToActivate = new textureAnimator[0]; listener.collidersToDisable = new Collider[0];
        listener.OtherAnimatorsToTrigger = new Animator[0];
    }
}
