// The complex's test tubes, as its room prefabs hold them: a row of breakable tubes hung on a wall (TestTubeSet filling
// them from an evolution pattern, each tube holding a creature), whose empty, broken tube lets out the primitive
// harvester that TestTube loads from Resources ("primitive_harvester2"); and the tubes' sounds.
using System;
using UnityEngine;
using static FirstScene;
using Zone = LevelGenManager.eCurrentZone;

public static class TestTubes
{
    static readonly string[] Sounds = { "Complex_TestTube_Ambience", "Complex_TestTube_BigCrack_01", "Complex_TestTube_BigCrack_02",
        "Complex_TestTube_SmallCrack_01", "Complex_TestTube_SmallCrack_02", "Complex_TestTube_SmallCrack_03",
        "Complex_TestTube_Spilling_01", "Complex_TestTube_Spilling_02", "Complex_TestTube_Spilling_03" };
    static bool s_Furnished;
    static TestTubes() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        foreach (var n in Sounds) { var name = n; Resources.HostAssets["AudioClips/" + n] = () => AudioClip.Create(name, 4410, 1, 44100, false); }
        Resources.HostAssets["primitive_harvester2"] = () => LevelContents.Asset("primitive_harvester2", PrimitiveHarvester);
        if (s_Furnished) return;
        s_Furnished = true;
        // The complex's right corners hold a row of three tubes on their back wall.
        LevelRooms.Furnish("Corner Right", room =>
        {
            if (!ZoneLevels.OwnLevel || ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel) != Zone.Complex) return;
            var set = Set(Vector3.zero);
            set.transform.SetParent(room.transform, false);
            set.transform.localPosition = new Vector3(0f, 3f, room.GetComponent<BoxCollider>().size.z / 2 - 1f);
            set.transform.localRotation = Quaternion.LookRotation(Vector3.back);
        });
    }

    // A row of three tubes 1.5 m apart, filled by the pattern {0, 1, 2}: two creatures, the third slot empty (its tube
    // broken: the creature got out).
    public static TestTubeSet Set(Vector3 at)
    {
        var go = new GameObject("TestTubeSet");
        go.SetActive(false);
        go.transform.position = at;
        var set = go.AddComponent<TestTubeSet>();
        set.FillTypes = new[] { TestTubeSet.FillType.Pattern };
        set.Tubes = new TestTube[3];
        var primitives = new[] { Creature("PrimitiveA"), Creature("PrimitiveB"), null };
        for (int i = 0; i < 3; i++) set.Tubes[i] = Tube(go, new Vector3((i - 1) * 1.5f, 0f, 0f), primitives);
        var pattern = typeof(TestTubeSet).GetNestedType("EvolutionPattern", System.Reflection.BindingFlags.NonPublic);
        var patterns = Array.CreateInstance(pattern, 1);
        object p = Activator.CreateInstance(pattern);
        pattern.GetField("series").SetValue(p, new[] { 0, 1, 2 });
        patterns.SetValue(p, 0);
        FirstScene.Set(set, "Patterns", patterns);
        go.SetActive(true);
        return set;
    }

    // A tube: its health, its glass whole and shattered, its two crack decals, the creatures it may hold.
    static TestTube Tube(GameObject set, Vector3 local, GameObject[] primitives)
    {
        var go = Child(set, "TestTube", local);
        go.AddComponent<CapsuleCollider>().height = 2f;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 30f;
        var tube = go.AddComponent<TestTube>();
        tube.AutoStart = false;   // the set fills it
        tube.Primitives = (GameObject[])primitives.Clone();
        tube.TubeGlass = new[] { Child(go, "Glass"), Child(go, "GlassShattered") };
        tube.GlassCracks = new[] { Child(go, "CrackSmall"), Child(go, "CrackBig") };
        tube.RotationVariationMax = 10f;
        return tube;
    }

    // A creature floating in a tube: its animated body.
    static GameObject Creature(string name)
    {
        var go = PlayerRig.Placeholder(name, 0);
        go.AddComponent<Animator>();
        go.AddComponent<SkinnedMeshRenderer>();
        return go;
    }

    // The primitive harvester: an enemy that bleeds on the floor it walks, with the gibs it bursts into and its melee tree.
    static GameObject PrimitiveHarvester()
    {
        var go = EnemyPrefabs.Build(typeof(PrimitiveHarvester_Controller), Vector3.zero, 60f);
        var h = go.GetComponent<PrimitiveHarvester_Controller>();
        h.Gibs = Child(go, "Gibs", Vector3.up);
        h.Gibs.SetActive(false);
        h.Hurt_Small = h.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        h.DropChance = 0.5f;
        EnemyPrefabs.MeleeTree(go);
        h.MeleeAttacks[0].TriggerIsBool = true;   // its swing, as the grunt's: the blow lands half-way
        go.GetComponent<Animator>().runtimeAnimatorController = MurderArena.MeleeAnimator();
        return go;
    }
}
