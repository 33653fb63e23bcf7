/*
 * StrafeManager is a single object created through _Instantiate. It forwards Update and
 * FixedUpdate to its list of operations, and the only one added is LocationTracker. Each physics
 * step, the tracker refreshes the list of sectors containing the player's position. The static
 * queries read that list, so their answers are as of the last fixed step. They also need Start to
 * have created the tracker first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StrafeManager : MonoBehaviour
{
  static StrafeManager instance = null;
  LocationTracker locTracker;

  List<RuntimeStrafeOperation> ops = new List<RuntimeStrafeOperation>();

  public static bool IsPlayerWithinSector(SECTR_Sector sector) {
    return instance.locTracker.IsPlayerWithinSectorImpl(sector);
  }

  public static bool IsPlayerWithinDistanceSectorPortals(SECTR_Sector sector, float withinPortalDistance) {
    return instance.locTracker.IsPlayerWithinDistanceSectorPortalsImpl(sector, withinPortalDistance);
  }

  /// <summary>
  /// Creates the manager object only on the first call and returns it. Later calls return null.
  /// </summary>
  public static GameObject _Instantiate() {
    if (instance == null) {
      GameObject canvasObject = new GameObject("StrafeManager");
      instance = canvasObject.AddComponent<StrafeManager>();

      return canvasObject;
    }

    return null;
  }

  void Start() {
    locTracker = new LocationTracker();
    ops.Add(locTracker);
  }

  void Update() {
    for (int i = 0; i < ops.Count; i++) {
      ops[i].OnUpdate();
    }
  }

  void FixedUpdate() {
    for (int i = 0; i < ops.Count; i++) {
      ops[i].OnFixedUpdate();
    }
  }
}

class LocationTracker : RuntimeStrafeOperation {
  List<SECTR_Sector> sectors = new List<SECTR_Sector>();

  public void OnFixedUpdate() {
    if (StrafeMan_Controller.playerComponent == null) { return; }
    // The list is passed by ref for SECTR_Sector.GetContaining to fill. With no player, the
    // previous contents are kept.
    SECTR_Sector.GetContaining(ref sectors, StrafeMan_Controller.playerComponent.Transform.position);
  }

  public void OnUpdate() {
    
  }

  public bool IsPlayerWithinSectorImpl(SECTR_Sector sector) {
    return sectors.Contains(sector);
  }

  /// <summary>
  /// For each neighbor link of the sector's LevelNode1, the method looks through the sectors the
  /// player is in for that neighbor's node. The first match decides the answer by the player's
  /// distance to that link's door, and later neighbors are not checked. Squared distances are
  /// compared, so a limit of 3 is tested against 9.
  /// </summary>
  public bool IsPlayerWithinDistanceSectorPortalsImpl(SECTR_Sector sector, float withinPortalDistance) {
    LevelNode1 node = sector.GetComponent<LevelNode1>();
    var neighbors = node.getNeighbors;
    float sqrDist = withinPortalDistance * withinPortalDistance;

    for (int i = 0; i < neighbors.Count; i++) {
      LevelNodeLink neighbor = neighbors[i];

      for (int j = 0; j < sectors.Count; j++) {
        LevelNode1 othNode = sectors[j].GetComponent<LevelNode1>();
        if (othNode == neighbor.neighborNode) {
          if ((neighbor.neighborDoor.transform.position - StrafeMan_Controller.playerComponent.Transform.position).sqrMagnitude <= sqrDist) {
            return true;
          } else {
            return false;
          }
        }
      }
    }

    return false;
  }
}
