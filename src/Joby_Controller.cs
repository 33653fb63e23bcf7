/*
 * Adds spawn rules and death bookkeeping on top of the shared enemy controller for a
 * ground-walking biped. The level generator uses BakedPlacementTest to pick floor points and
 * RuntimeSpawnTest to keep it clear of listed larger enemies, then calls PlacedByGeneration to
 * restart its behavior tree. On death it counts toward a kill achievement and leaves gibs behind.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using System;
[RequireComponent(typeof(BehaviorTree))]
public class Joby_Controller : Enemy_Controller, ISpawnable
{
    public string SpawnID
    {
        get{ return "Standard-Biped"; }
    }
    public GameObject gibs;
    public GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }
    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Ground)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Rejects floors whose height varies too much, then rejects spots where a 1.5-radius sphere
    /// centered 1.7 units above the hit point overlaps anything. Accepted spawns sit 0.3 units
    /// above the floor with a random yaw.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1.0f, 0.5f))
        {
            return null;
        }

        bool found = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
        if (found)
        {
            return null;
        }

        return new ValidSpawn(gameObject, Quaternion.Euler(0f, 360 * UnityEngine.Random.value, 0f), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
    }
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> ot = Spawn.Owner.myOctree;
        Vector3 pos = Spawn.GetPositionInRoom(G);
        if (ot != null)
        {
            // The type and distance arrays pair up by index, for example SurvivorRanged_Controller
            // with 10 units and BigFire with 4. Reordering one array without the other changes the
            // required clearances. The check is skipped when the room has no octree.
            if (!Spawn.Owner.HasSufficientSpace(pos, new Type[] { typeof(Glutton_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), typeof(Stalker2_Controller), typeof(SurvivorRanged_Controller), typeof(SurvivorAcid_Controller), typeof(SurvivorRifle_Controller) }, new float[] { 3f, 3f, 3f, 4f, 5f, 10f, 7f, 7f }))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// The kill counter grows only outside easy mode, while the notice shows every time. The
    /// achievement check runs on each death once the saved count reaches 50.
    /// </summary>
    protected override void die()
    {
        base.die();
        if (!LevelGenManager.Easy)
        {
            STRAFESave.GetCachedSave().JobiesKilled++;
        }
        InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Achievement, InstallingNotice.AchievementType.Joby);
        if (STRAFESave.GetCachedSave().JobiesKilled >= 50)
        {
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BAD_PARENT);
            
        }
        // The gibs are activated and detached before Destroy so they outlive this object.
        gibs.SetActive(true);
        gibs.transform.parent = null;
        Destroy(gameObject);
    }
    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        return;
    }
    public void PlacedByGeneration(ValidSpawn VS)
    {
        BehaviorTree thisBT = GetComponent<BehaviorTree>();
        // Restarts the behavior tree so its AI starts over at the position where the generator
        // placed it.
        BehaviorManager.instance.RestartBehavior(thisBT);
    }
    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
