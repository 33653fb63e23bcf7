// Pete's shamblers, as his levels' data holds them, built from the real classes: the billboard zombie whose sprite
// sheets PizzaEnemy plays (walk, swing, spit, death) over a Shambler_Controller body (layer 24, the layer Pete's shots
// and barrels sweep), one or two a level (26 and 27), on floor spots of Pete's entrance and exit rooms. The shambler
// bakes no spots of its own (its BakedPlacementTest returns null), so the room's shambler spawner holds its spots as laid
// in the scene, each 10 m clear of the other as its RuntimeSpawnTest asks.
using UnityEngine;

public static class PeteShamblers
{
    public static void Register()
    {
        LevelRooms.Furnish("Pete Exit", room => Spots(room, new Vector3(-4f, 0.1f, -3f), new Vector3(4f, 0.1f, 4f)));
        LevelRooms.Furnish("Start", room =>
        {
            if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Pete) Spots(room, new Vector3(-4f, 0.1f, -3.5f), new Vector3(3.5f, 0.1f, 4f));
        });
    }

    // A room's shambler spots: on the floor of Pete's entrance toward two far corners (level 26, whose only placed room it
    // is), and of his exit room by the side walls, past the way in and before the way on (level 27 places it).
    static void Spots(LevelNode1 room, params Vector3[] floor)
    {
        // The level's task (made with Pete's first room, so no other level builds the shambler or draws for it).
        var manager = LevelGenManager.TheLevelGenManager;   // none when the room is opened alone: no level, no task
        var spawning = manager != null ? manager.EnemySpawner[LevelGenManager.CurrentLevel - 1] : null;
        if (spawning != null && !spawning.ToSpawnInLevel.Exists(t => t.Spawnable == Shambler())) spawning.ToSpawnInLevel.Add(new SpawnTask(Shambler(), 1, 2));
        var spawner = room.gameObject.AddComponent<Spawner1>();
        spawner.ObjectToSpawn = Shambler();
        spawner.MyNode = room;
        room.myInitialRot = room.transform.rotation;   // the spots' rotations, as a bake records them
        var spots = new Serializable.SerializableList();
        foreach (var at in floor)
            spots.myList.Add(new ValidSpawn(Shambler(), Quaternion.identity, room.transform.TransformPoint(at), room, spawner));
        spawner.spawnsBySector.Add(spots);
    }

    // The shambler: its controller on a thin body (the controller keeps its radius at 0.1), the sprite quad PizzaEnemy
    // draws on, and its four sheets (8 view angles a row; the swing hurts Pete on its third frame, the death runs 5 frames).
    public static GameObject Shambler() => LevelContents.Asset("Shambler", () =>
    {
        var go = EnemyPrefabs.Build(typeof(Shambler_Controller), Vector3.zero, 60f);
        go.layer = 24;
        var sprite = new GameObject("Sprite");
        sprite.transform.SetParent(go.transform, false);
        sprite.transform.localPosition = Vector3.up;
        sprite.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "Shambler" };
        var shambler = go.GetComponent<Shambler_Controller>();
        shambler.MeleeAttacks = new MeleeAttackData[0];   // PizzaEnemy swings, by its sheet
        shambler.ControlVectorAlwaysForwards = true;   // the class's own: no tree drives it, it walks on while its path turns it
        var pizza = go.AddComponent<PizzaEnemy>();
        pizza.WalkingAnimation = Sheet("ShamblerWalk", 4, 8);
        pizza.AttackAnimation = Sheet("ShamblerSwing", 4, 8);
        pizza.RangedAnimation = Sheet("ShamblerSpit", 4, 8);
        pizza.DeathAnimation = Sheet("ShamblerDeath", 1, 5);
        pizza.AttackRange = 2.5f;
        pizza.DamageRange = 3f;
        pizza.PlayerAttackFrame = 2f;
        pizza.Damage = 10f;
        pizza.SFX_DamageTaken = pizza.SFX_Death = pizza.SFX_Melee = pizza.SFX_Ranged = new[] { EnemyPrefabs.Silence };
        pizza.mixer = FirstScene.Group("Enemies");
        return go;
    });

    static PizzaEnemy.Animations Sheet(string name, int rows, int columns)
    {
        return new PizzaEnemy.Animations { Anim = new Texture2D(columns * 64, rows * 64) { name = name }, Rows = rows, Columns = columns };
    }
}
