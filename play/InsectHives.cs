// The insect hive as its prefab holds it, built by the host from the real classes: a wall hive of the Hive1 family
// (InsectHive) whose waves are the harvester's bees (Harvester_Bees), homing, wobbling rockets that burst by the player.
// Its placing test asks a wall spot 8-25 m above a floor with 5 m of wall above it: the canyon's 40 m rooms
// (TallRooms) hold it, beside the wall hives.
using UnityEngine;
using UnityEngine.Audio;

public static class InsectHives
{
    // The hive: its body (the first child, with the health it shows, on the enemy layer), its eye, three launch points
    // before it, its warm-up and hurt rumbles, the husk it leaves, and a wave of bees every 3-5 s while it sees the player.
    public static GameObject Hive() => LevelContents.Asset("InsectHive", () =>
    {
        var go = new GameObject("InsectHive") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.AddComponent<Animator>();
        var body = new GameObject("Body") { layer = LayerNumber.Enemies };
        body.transform.SetParent(go.transform, false);
        body.AddComponent<BoxCollider>().size = Vector3.one;
        var hh = body.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 60f;
        var h = go.AddComponent<InsectHive>();
        h.VisionPos = Point(go, "VisionPos", Vector3.forward * 0.5f);
        h.SpawnLocationSet = new[] { Point(go, "Spawn0", new Vector3(0f, 0.4f, 1.01f)), Point(go, "Spawn1", new Vector3(-0.4f, -0.3f, 1.01f)), Point(go, "Spawn2", new Vector3(0.4f, -0.3f, 1.01f)) };
        h.JellyFish = Bee();
        h.DeadHive = ComplexEnemies.DeadHive();
        h.MinTimeBetweenSpawns = 3f; h.MaxTimeBetweenSpawns = 5f;
        h.maxSpawnedAtOnce = 6f; h.totalInside = 18f; h.visionDistance = 35f;
        h.warmRumbleLength = 1f; h.warmRumbleAmplitude = Vector3.one * 0.05f; h.warmRumbleFrequencyStart = 0.1f; h.warmRumbleFrequencyEnd = 0.02f;
        h.damageRumbleLength = 0.3f; h.damageRumbleAmplitude = Vector3.one * 0.1f; h.damageRumbleFrequency = 0.05f;
        h.Mixer = new AudioMixerGroup();
        h.warmToLaunchSFX = h.hiveDeath = EnemyPrefabs.Silence;
        return go;
    });

    // A bee: it flies straight for half a second, then turns onto the player, wobbling and spinning, and bursts on what
    // it strikes past him (his own layer it flies through), 20 at most to what is within 2 m.
    public static GameObject Bee() => LevelRooms.Prefab("HarvesterBee", g =>
    {
        var b = g.AddComponent<Harvester_Bees>();
        b.rocketTrail = g.AddComponent<AudioSource>();
        b.Speed = 6f; b.FinalSpeed = 12f; b.MaxDeltaRotate = 4f; b.drunkWarmUp = 0.5f; b.DrunkDeviation = 30f; b.drunkSpin = 180f;
        b.Delay = 0.5f; b.rocketRadius = 0.2f; b.Force = 50f;
        b.ImpactPrefab = PlayerRig.Placeholder("BeeImpact", 0);
    });

    static Transform Point(GameObject hive, string name, Vector3 local)
    {
        var t = new GameObject(name).transform;
        t.SetParent(hive.transform, false);
        t.localPosition = local;
        return t;
    }
}
