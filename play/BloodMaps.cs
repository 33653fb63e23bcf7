// The rooms' blood-mapped floors as the room prefabs hold them (the floor slab as a mesh with its collider, its blood
// map and the baked UV helper mapping its top face at the stamps' scale: 24 texels a metre), which the level's bloodmap
// step sets up; the enemies' body-shot blood, a spray whose drops splat the surfaces they land on; and their gibs.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public static class BloodMaps
{
    static bool s_Furnished;
    static BloodMaps() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        if (s_Furnished) return;
        s_Furnished = true;
        foreach (var room in LevelContents.Rooms) LevelRooms.Furnish(room, Floor);
    }

    // The floor slab's box as a mesh (top face first: triangles 0 and 1), collided as the box was, in its place; only the top
    // face is in the blood map's helper, one UV island.
    static void Floor(LevelNode1 room)
    {
        var floor = room.transform.Find("Floor");
        var box = floor != null ? floor.GetComponent<BoxCollider>() : null;
        if (box == null || floor.GetComponent<BloodMapTexture>() != null) return;
        Vector3 h = box.size * 0.5f;
        var verts = new Vector3[24];
        var uv = new Vector2[24];
        var tris = new int[36];
        var faces = new[] { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
        for (int f = 0; f < 6; f++)
        {
            Vector3 n = faces[f], u = f < 2 ? Vector3.right : f < 4 ? Vector3.forward : Vector3.right, v = f < 2 ? Vector3.forward : Vector3.up;
            if (Vector3.Dot(Vector3.Cross(v, u), n) < 0) { var t = u; u = v; v = t; }   // wound to face out (the ray test's front faces)
            Vector3 c = box.center + Vector3.Scale(n, h), su = Vector3.Scale(u, h), sv = Vector3.Scale(v, h);
            var corners = new[] { c - su - sv, c - su + sv, c + su + sv, c + su - sv };
            for (int k = 0; k < 4; k++)
            {
                verts[f * 4 + k] = corners[k];
                if (f == 0) uv[k] = new Vector2(corners[k].x + h.x, corners[k].z + h.z) * BloodMapUtil._BloodMapUVUnit;
            }
            int[] quad = { 0, 1, 2, 0, 2, 3 };
            for (int k = 0; k < 6; k++) tris[f * 6 + k] = f * 4 + quad[k];
        }
        var mesh = new Mesh { name = "Floor" };
        mesh.vertices = verts;
        mesh.uv2 = mesh.uv = uv;
        mesh.triangles = tris;

        var filter = floor.GetComponent<MeshFilter>();
        if (filter == null) filter = floor.gameObject.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;
        var renderer = floor.GetComponent<MeshRenderer>();
        if (renderer == null) renderer = floor.gameObject.AddComponent<MeshRenderer>();
        if (renderer.sharedMaterial == null) renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = "Floor" };
        // The slab's one collider is its mesh: a room hung under a doorway (the key-card generators' vendor room) has every
        // collider under it turned back on as that doorway closes, and a box hit has no triangle to read the blood map by.
        UnityEngine.Object.DestroyImmediate(box);
        floor.gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;

        var map = floor.gameObject.AddComponent<BloodMapTexture>();
        var helper = floor.gameObject.AddComponent<BloodMapUVHelper>();
        helper.UVs = mesh.uv2;
        helper.Triangles = tris.Take(6).ToArray();
        helper.NormalsPerTriangle = new[] { Vector3.up, Vector3.up };
        var first = new TriLink(0) { Edge2 = 1 };    // the two triangles share the diagonal (0, 2)
        var second = new TriLink(1) { Edge0 = 0 };
        helper.TriLinks = new[] { first, second };
        helper.Islands = new[] { new UVIsland { Parent = helper, Renderer = renderer, BloodMap = map, Triangles = new[] { 0, 1 }, SplitMeshTriangles = new int[0] } };
    }

    // The grunt's body-shot blood: a short spray of drops falling under gravity that die on the first surface they hit,
    // where its applyer stamps a splat; it goes back to the pool once its drops are gone.
    public static GameObject BodyShotBlood() => LevelRooms.Prefab("Blood", go =>
    {
        var ps = go.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.duration = 0.1f; main.loop = false; main.startLifetime = 2f; main.startSpeed = new ParticleSystem.MinMaxCurve(1f, 4f);
        main.gravityModifier = 1f; main.simulationSpace = ParticleSystemSimulationSpace.World;
        var emission = ps.emission;
        emission.rate = 300f;
        var shape = ps.shape;
        shape.radius = 0.1f;
        var collision = ps.collision;
        collision.enabled = true; collision.sendCollisionMessages = true; collision.lifetimeLoss = 1f;
        go.AddComponent<BloodMapApplyer>();
        go.AddComponent<PoolDestroyOnParticleFinish>();
    });

    // What a level enemy's prefab holds for its hits and its gore: a machine (the turrets, the war machine) the sparks
    // its hits throw ("turret_impact", which the hit code copies as it is); flesh the body-shot blood (each weapon's own hit
    // falls back to it where the prefab names none), its chest as a body part if it has none, and on each body part a
    // gib spawner: a killing blow landing on the part breaks it off into a gib piece, with a spurt of the blood. An enemy
    // the player takes up by Interact (the Joby, carried whole, bursting into its own gibs) gets no chest box: standing out
    // of its body, on the body's layer that the shots need, it would be what the interact ray meets before the body.
    public static void Gore(Enemy_Controller enemy)
    {
        if (enemy is Turret_Controller || enemy is TurretNew_Controller || enemy is WarMachine_Controller)
        {
            if (enemy.bodyshotblood == null) enemy.bodyshotblood = Sparks();
            return;
        }
        if (enemy.bodyshotblood == null) enemy.bodyshotblood = BodyShotBlood();
        if (enemy.transform.Find("Core") == null && enemy.GetComponent<vp_Interactable>() == null) EnemyPrefabs.BodyPart(enemy.gameObject, "Core", new Vector3(0, 1.1f, 0), 1.2f);
        foreach (var part in enemy.GetComponentsInChildren<BodyPartHealth>(true).Where(p => p.GetComponent<GibSpawner>() == null))
        {
            var gib = part.gameObject.AddComponent<GibSpawner>();
            gib.Prune = true;   // the part is hidden (scaled to nothing) where it broke off
            gib.Gibs = new[] { GibPiece() };
            gib.blood = new[] { BodyShotBlood() };
        }
    }

    // A gib piece: a chunk of meat with its body, which the spawner throws and whose splatter stamps the blood maps it hits.
    public static GameObject GibPiece() => LevelRooms.Prefab("Gib", go =>
    {
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        go.AddComponent<Rigidbody>();
        go.AddComponent<MeshRenderer>();
    });

    // A machine's hit: a burst of sparks that goes once it is spent.
    static GameObject Sparks() => LevelRooms.Prefab("turret_impact", go =>
    {
        var main = go.AddComponent<ParticleSystem>().main;
        main.duration = 0.1f; main.loop = false; main.startLifetime = 0.3f;
        go.AddComponent<PoolDestroyOnParticleFinish>();
    });

    // For the host's status: each blood map holding blood, by its room and surface, with its count of blood texels.
    public static void Status()
    {
        var maps = UnityEngine.Object.FindObjectsOfType<BloodMapTexture>().Select(m => new { m, n = BloodTexels(m) }).Where(x => x.n > 0).ToList();
        if (maps.Count > 0) Console.WriteLine("  blood maps: " + string.Join(", ", maps.Select(x => x.m.transform.root.name + " " + x.m.name.ToLowerInvariant() + " " + x.n + " px")));
    }

    public static int BloodTexels(BloodMapTexture map)
    {
        if (map.DataPtr == IntPtr.Zero) return 0;
        var bytes = new byte[map.RealResolution * map.RealResolution];
        Marshal.Copy(map.DataPtr, bytes, 0, bytes.Length);
        int n = 0;
        foreach (byte b in bytes)
            for (int k = 0; k < 4; k++) if ((BloodMapPixel)((b >> (2 * k)) & 3) == BloodMapPixel.Blood) n++;
        return n;
    }
}
