/*
 * Additively loads the scene at buildIndex, takes the room holding a PickSpecialGun, sets its
 * weapon, and tries up to 200 times to snap that room onto a free door of an already placed room
 * that has spawners. A door that any ContingentPrefabs in that room lists as having to be open or
 * closed is not used. On success the room is registered with the geometry generator, and on
 * failure it is destroyed. When the level manager raises DoneGenerating, the joining door is
 * silently closed, a BloodBag enemy is spawned near it and aimed at it, and the wall's mesh
 * colliders become one-health targets whose death opens the wall and counts a found secret.
 * Internal_CreateExperimental must start before generation ends, because it subscribes to that
 * event.
 */
using UnityEngine;
using System.Collections;
using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ExperimentalGunGenerator : MonoBehaviour, IHandlesHealth
{
  public int buildIndex;

  public GameObject BloodBag;

  public Vector2 DoorSize = Vector2.one * 4;

  protected AsyncOperation AO;
  protected LevelNode1 room;
  protected bool stillworking = false;
  protected DoorWay1 DoorToFakeClose = null;
  protected Vector3 worldPosForBloodBag;
  protected bool Opened;
  protected Transform DoorRoot;

  public IEnumerator Internal_CreateExperimental()
  {
    // This local shadows the AO field, so the field is never assigned by this coroutine.
    AsyncOperation AO = null;
    stillworking = false;
    DoorToFakeClose = null;
    worldPosForBloodBag = Vector3.zero;
    Opened = false;

    // DoneGenerating unsubscribes itself, so each run of this coroutine leads to at most one call.
    LevelGenManager.TheLevelGenManager.DoneGenerating += DoneGenerating;

    yield return new YieldInstruction();

    AO = SceneManager.LoadSceneAsync(buildIndex, LoadSceneMode.Additive);
    stillworking = true;

    // Polls once per frame until the additive load has finished; only then can the loaded room be
    // found.
    while(!AO.isDone)
      yield return new YieldInstruction();

    var theGeoGen = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
    // If no PickSpecialGun exists, nothing is placed and DoneGenerating later finds
    // DoorToFakeClose null and room unset.
    var pickSpecial = FindObjectOfType<PickSpecialGun>();

    if(pickSpecial != null)
    {
      room = pickSpecial.GetComponent<LevelNode1>();

      room.indexSelf();
      room.mySector.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Movement;
      room.mySector.OverrideBounds = false;

      // Places his doors randomly
      bool placedRoom = true;
      if(pickSpecial != null)
      {
        // Uses the level's shared random generator, so this draw and the ones below advance the
        // same seeded sequence in order.
        pickSpecial.GetComponent<PickSpecialGun>().SetWeapon(LevelGenManager.Random.NextDouble());

        int iterations = 0;
        // placedRoom stays true while placement is still pending; every rejected attempt adds one
        // to iterations, and each attempt waits a frame.
        while(placedRoom && iterations < 200)
        {
          yield return new YieldInstruction();

			LevelNode1 usedRoom = SeededRandom.GetSeededRandom<LevelNode1>(theGeoGen.CurrentlyPlacedNodes, LevelGenManager.Random.NextDouble());
          // Rooms without a Spawner1 are rejected, since GetDecentSpawn later needs a spawner in
          // the room that owns the door.
          if(usedRoom.GetComponentsInChildren<Spawner1>().Length == 0)
          {
            iterations++;
            continue;
          }

          // Door sizes come from DoorSize truncated to int; the default of Vector2.one * 4 asks
          // for a 4 by 4 door.
          var myDoor = usedRoom.getRandomUnattachedDoorOfType((int)DoorSize.x, (int)DoorSize.y);
          if( myDoor == null)
          {
            iterations++;
            continue;
          }

          var theirDoor = room.getRandomUnattachedDoorOfType((int)DoorSize.x, (int)DoorSize.y);

          if(!usedRoom.SnapToMyDoor(myDoor, room, theirDoor,
            theGeoGen.CurrentlyPlacedNodes.ToArray(), false))
          {
            iterations++;
            continue;
          }
          else
          {
            // The door is discarded if any ContingentPrefabs in the host room lists it in
            // haveToBeOpen or haveToBeClosed; each break only leaves the inner foreach.
            bool haveToKillIt = false;

            var contin = usedRoom.GetComponentsInChildren<ContingentPrefabs>();

            for(int i = 0; i < contin.Length; ++i)
            {
              var contID = contin[i];

              foreach(var door in contID.haveToBeOpen)
                if(door == myDoor)
                {
                  haveToKillIt = true;
                  break;
                }

              foreach(var door in contID.haveToBeClosed)
                if(door == myDoor)
                {
                  haveToKillIt = true;
                  break;
                }
            }

            if(haveToKillIt)
            {
              iterations++;
              continue;
            }
          }

          // Done, oh my k-
          DoorToFakeClose = myDoor;
          // Clearing placedRoom ends the loop after this pass.
          placedRoom = false;
          theGeoGen.CurrentlyPlacedNodes.Add(room);
          // Inserted into the first placed list at index 2, or before its last node in a shorter list, which stays the branch's end.
          theGeoGen.PlacedNodes[0].Insert(System.Math.Min(2, theGeoGen.PlacedNodes[0].Count - 1), room); // Cheating so the geo gen doesn't try to place it
        }
      }

      // Uh oh, m8
      if(placedRoom)
      {
        // Reached only after 200 rejected attempts.
        Destroy(room.gameObject);
      }
    }
  }

  protected void DoneGenerating()
  {
    // Unsubscribing first means a later generation pass does not call this again.
    LevelGenManager.TheLevelGenManager.DoneGenerating -= DoneGenerating;

    if(DoorToFakeClose != null)
    {
      // The door is closed before the spawn check, so a room removed at the next step leaves this
      // door shut.
      DoorToFakeClose.SilentCloseDoor();

      // Without an enemy able to reach the wall the room is removed and the wall setup below is
      // skipped.
      if(!GetDecentSpawn() && room != null)
      {
        Destroy(room.gameObject);
        return;
      }
      
      DoorToFakeClose.name = "DEBUG SECRET WALL";

      // Every MeshCollider under the door's parent becomes part of the breakable wall.
      var look4nonTriggers = DoorToFakeClose.transform.parent.GetComponentsInChildren<MeshCollider>();

      foreach(var col in look4nonTriggers)
      {
        var health = col.gameObject.AddComponent<HealthHandler>();
        col.gameObject.tag = "BloodBagWall";

        // With health 1, the first hit that survives handleDamage's filtering kills that collider.
        health.health = 1;
        health.declareInterest(this);
        health.canheal = false;
        HealthHandler.RemoveHandlerLink(col.gameObject);

        // Each collider can call OpenDoor; the Opened flag makes only the first call act.
        health.DiedCallbacks += OpenDoor;
      }
        
      // Counted only when the wall was fully set up, matching the SecretsFoundThisLevel increment
      // in OpenDoor.
      LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
    }
    else if(room != null)
      Destroy(room.gameObject);

    // OpenDoor reads DoorRoot; after the early return above it is never set.
    if(DoorToFakeClose != null)
      DoorRoot = DoorToFakeClose.transform.parent;
  }

  protected void OpenDoor()
  {
    // Several wall colliders may die, but the secret is opened and counted once.
    if(Opened)
      return;

    Opened = true;

    LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;

    // Search for the mesh renderer and collider
    var renderer = DoorRoot.GetComponent<MeshRenderer>();
    var collider = DoorRoot.GetComponent<Collider>();

    foreach(Transform t in DoorToFakeClose.transform)
      t.gameObject.SetActive(false);

    if(renderer != null)
      renderer.enabled = false;

    if(collider != null)
      Destroy(collider);

    // Moving the door out from under DoorRoot keeps it from being switched off by the loop that
    // follows.
    DoorToFakeClose.transform.parent = DoorToFakeClose.transform.root;

    foreach(Transform t in DoorRoot)
      t.gameObject.SetActive(false);
  }

  protected bool GetDecentSpawn()
  {
    // Everything below works in the local space of the door's root LevelNode1, the room it belongs
    // to.
    LevelNode1 local = DoorToFakeClose.transform.root.GetComponent<LevelNode1>();
    var getAllSpawners = local.GetComponentsInChildren<Spawner1>();

    if(getAllSpawners.Length == 0)
      return false;

    Spawner1 decentSpawner = null;

    for(int i = 0; i < getAllSpawners.Length; i++)
    {
      // The first spawner whose spawned object reports SpawnID "Standard-Biped" is used; later
      // spawners are ignored.
      var theSpawnable = (ISpawnable)(getAllSpawners[i].ObjectToSpawn.GetComponent(typeof(ISpawnable)));

      if(theSpawnable.SpawnID == "Standard-Biped")
      {
        decentSpawner = getAllSpawners[i];
        break;
      }
    }

    if(decentSpawner == null)
      return false;

    // The door's position is put into root-local space because spawn positions are treated as
    // root-local, as the TransformPoint call below shows.
    var localPos = DoorToFakeClose.transform.root.InverseTransformPoint(
      DoorToFakeClose.transform.position);

    var localPosXZ = new Vector2(localPos.x, localPos.z);

    // In bloody other words
    List<ValidSpawn> touchingDoorSpawns = new List<ValidSpawn>();

    // Only the first sector's list of spawn points is searched.
    foreach(var validSpawn in decentSpawner.spawnsBySector[0].myList)
    {
      var spawnProj = new Vector2(validSpawn.Position.x, validSpawn.Position.z);
      // Horizontal test only: a spawn at local (3, y, 4) with the door at (0, y, 0) is 5 units
      // away and kept.
      if(Vector2.Distance(spawnProj, localPosXZ) < 7)
      {
        touchingDoorSpawns.Add(validSpawn);
      }
    }

    if(touchingDoorSpawns.Count == 0)
      return false;

    List<ValidSpawn> touchingAndReachableSpawns = new List<ValidSpawn>();

    foreach(var validSpawn in touchingDoorSpawns)
    {
      // Keeps spawns within 5 units of the door's height, so one on another floor is dropped even
      // if it is close horizontally.
      if(Mathf.Abs(validSpawn.Position.y - localPos.y) < 5)
      {
        touchingAndReachableSpawns.Add(validSpawn);
      }
    }

    if(touchingAndReachableSpawns.Count == 0)
      return false;

    var chosenSpawn = SeededRandom.GetSeededRandom<ValidSpawn>(touchingAndReachableSpawns, LevelGenManager.Random.NextDouble());

    worldPosForBloodBag = DoorToFakeClose.transform.root.TransformPoint(chosenSpawn.Position);

    // LookRotation of (door - spawn) points from the spawn toward the door; only the yaw is kept
    // so the enemy stands upright.
    var quaternionRot = Quaternion.LookRotation((DoorToFakeClose.transform.position - worldPosForBloodBag).normalized);
    var euler = quaternionRot.eulerAngles;
    var bbInstant = (GameObject)Instantiate(BloodBag, worldPosForBloodBag, 
      Quaternion.Euler(0,euler.y,0));

    var tree = bbInstant.GetComponent<BehaviorTree>();
    // The behaviour tree receives the door transform as its WallTarget.
    tree.SetVariable("WallTarget", 
      (SharedTransform)DoorToFakeClose.transform);

    return true;
  }

  public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
  {
    // Damage from any source except Barrel, Bug or FusionBarrel is set to zero.
    if(damageInfo.Source != "Barrel" && damageInfo.Source != "Bug" &&
      damageInfo.Source != "FusionBarrel")
      damageInfo.Damage = 0;
  }
}
