// The consumables that ConsumablesController names beside the turret buddy and no builder made, and the shield enemy,
// as the game's assets hold them, built by the host from the real classes: the mind ball (MindBallControl, stuck on an
// enemy it turns the enemy's tree on the nearest other enemy through MindController, and blows up when none is left),
// the aggro stick (AggroStickControl thrown in an arc, AggroStickActive pulling the gluttons of the new kind onto where it
// stuck), sold as consumables by the complex's vendor terminals, and BaseShieldEnemy, a standard biped of levels 2-3.
using System.Linq;
using UnityEngine;
using static FirstScene;

public static class MindAndShieldPrefabs
{
    // The two consumables as store items (21, 22, after the AirBud): never owned, so sold again; stock of the complex's
    // vendor terminals (the zone whose closets hold the gluttons the stick pulls), left out of boxes and the other shops.
    public static ItemsPool.StoreItems[] StoreItems() => new[] { Item("StrafeMindBall", 40), Item("StrafeAggroStick", 30) };

    static ItemsPool.StoreItems Item(string name, int cost)
    {
        var item = PropPrefabs.StoreItem(name, cost);
        item.obj.AddComponent<MeshRenderer>();
        item.CanSpawnInIcarus = false;
        item.consumable = item.obj.GetComponent<InventoryItem>().consumable = true;
        item.obj.GetComponent<InventoryItem>().Description = name;
        return item;
    }

    // The mind ball: flies straight from the muzzle and sticks to the enemy it strikes; its MindController (started by the
    // ball once stuck) points that enemy's tree at the nearest other live enemy within 20 m, and 5 s with none left it
    // bursts (60 at its heart) on its host.
    public static GameObject MindBall()
    {
        return LevelRooms.Prefab("MindBall", go =>
        {
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            go.AddComponent<Rigidbody>().useGravity = false;
            var ball = go.AddComponent<MindBallControl>();
            ball.velocity = 30f;
            ball.angularVelocity = new Vector3(0f, 0f, 10f);
            var mind = go.AddComponent<MindController>();
            mind.Radius = 20f; mind.AggroOnStart = false; mind.NoTargetTimer = 5f;
            var ex = go.AddComponent<Exploder>();
            ex.LayersToNotCollideWith = new int[0];
            ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 3f;
            ex.MaxDamage = 60f; ex.MinDamage = 20f; ex.MaxForce = 300f;
            ex.DamageID = "MindBall";
        });
    }

    // The aggro stick: the thrown body under its aim holder (its code tilts the body 50-70 degrees up within the holder),
    // lit while stuck; 10 s on (or stood on by the player) it falls off dark and fizzling.
    public static GameObject AggroStick()
    {
        return LevelRooms.Prefab("AggroStick", go =>
        {
            var stick = new GameObject("Stick");
            stick.transform.SetParent(go.transform, false);
            stick.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.4f);
            stick.AddComponent<Rigidbody>();
            var c = stick.AddComponent<AggroStickControl>();
            c.velocity = 12f;
            c.maxLifetime = 10f;
            c.baseMesh = stick.AddComponent<MeshRenderer>();
            c.on = c.baseMesh.sharedMaterial = Mat("AggroStickOn");
            c.off = Mat("AggroStickOff");
            c.theLight = stick.AddComponent<Light>();
            c.effect = Off(stick, "AggroEffect");
            c.fizzleSmoke = Off(stick, "FizzleSmoke");
            var a = stick.AddComponent<AggroStickActive>();
            a.LayerMask = 1 << LayerNumber.Enemies;   // the enemies' layer
            a.AggroRadius = 20f; a.AggroTickRate = 0.1f; a.LifeTime = 10f;
        });
    }

    static GameObject Off(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(false);
        return go;
    }

    // The shield enemy (levels 2-3, one a level, a standard biped on the floor): its shield first among its children, on
    // the shield layer (15), which takes the player's rounds and, from within 4 m in front, explosions; seeing the player
    // it waits 3 s, then turns to him and fires volleys of two acid rounds from before the shield every 3 s.
    public static GameObject ShieldEnemy() => LevelContents.Asset("ShieldEnemy", () =>
    {
        var go = new GameObject("ShieldEnemy") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        var shield = new GameObject("Shield") { layer = LayerNumber.EnemiesFlying };
        shield.transform.SetParent(go.transform, false);
        shield.transform.localPosition = new Vector3(0f, 1f, 0.7f);
        shield.AddComponent<BoxCollider>().size = new Vector3(1.4f, 2f, 0.15f);
        var cc = go.AddComponent<CharacterController>();
        cc.height = 2f; cc.radius = 0.5f; cc.center = Vector3.up;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 100f;
        var tip = new GameObject("WeaponTip").transform;
        tip.SetParent(go.transform, false);
        tip.localPosition = new Vector3(0f, 1.2f, 1.75f);   // beyond the turned shield's box (the stand-in's physics takes its bounds)
        var s = go.AddComponent<BaseShieldEnemy>();
        s.WeaponTip = tip;
        s.VisionMask = ~((1 << 2) | (1 << LayerNumber.Enemies) | (1 << LayerNumber.EnemiesFlying) | (1 << LayerNumber.Bullets));   // all but Ignore Raycast, its own layers and rounds
        s.TurnSpeed = 90f;
        s.Projectile = AcidRound();
        return go;
    });

    // Its round: a lobbed acid bubble fired flat (no added gravity) that bursts on what it touches, 10 to the player.
    static GameObject AcidRound()
    {
        return LevelRooms.Prefab("ShieldEnemyRound", go =>
        {
            go.AddComponent<SphereCollider>().radius = 0.15f;
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<HealthHandler>().health = 1f;
            var b = go.AddComponent<AcidBubbleBullet>();
            b.Damage = 10; b.Gravity = 0f; b.ForwardForce = 20f;
            b.SpawnOnDeath = new GameObject[0];
        });
    }
}

public static partial class PlayerRig
{
    // The mind ball and the aggro stick held as consumable weapons (thrown by Shoot from the muzzle, then the weapon held
    // before comes back), with their icons in the HUD's consumable row (before the row's first frame copies them).
    public static void AddMindBallAndAggroStick(GameObject player)
    {
        Thrown(player, "StrafeMindBall", MindAndShieldPrefabs.MindBall());
        Thrown(player, "StrafeAggroStick", MindAndShieldPrefabs.AggroStick());
        var icons = player.GetComponent<StrafeMan_Controller>().HudGameObject.GetComponentInChildren<ConsumableIconController>(true);
        icons.items = icons.items.Concat(new[] { Consumable("StrafeMindBall"), Consumable("StrafeAggroStick") }).ToArray();
    }

    static void Thrown(GameObject player, string name, GameObject prefab)
    {
        var weapon = Launcher<vp_FPWeaponShooter>(player, name, prefab, 1f, "", 5).gameObject;
        player.GetComponent<vp_SimpleInventory>().GetWeaponStatus(name).LoadedAmmo = 1;   // the charge a bought one brings
        var model = Child(weapon, name + "Model", Vector3.zero);
        var anim = weapon.AddComponent<ConsumableAnimation>();
        anim.startingConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = true } };
        anim.sequenceConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = false } };
    }
}
