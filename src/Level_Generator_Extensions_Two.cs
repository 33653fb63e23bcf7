using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Strafe;
using TInject;
using Modules.FreezeTime;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
#region Direct Impliment Scripts
/// <summary>
/// Cave generator variant whose restart keeps track pieces joined, keeps two placed-node lists and
/// leaves the rat entrance out of the pool of rooms still to place.
/// </summary>
public class LevelGeoGeneratorCaveTwo : LevelGeoGeneratorCave
{
    public int GeneratorIndex;
    public int MinDistanceForSecondBranch, MaxDistanceForSecondBranch, SecondBranchDist;
    public GameObject generatorSign;
    public int MerchantIndex;
    protected LevelNode1 Merchant;
    protected LevelNode1 GeneratorRoom;
    protected LevelNode1 GeneratorRoomBase;
    public int RatIndex;
    public bool RatsMapSpawned;
    public GameObject RatEntrancePrefab;
    protected LevelNode1 RatEntrace;
    public bool SpawnRats;


    public int fusePosOnStandardBranch = 2;
    /// <summary>
    /// -1 means no value is stored; any other value is copied back into fusePosOnStandardBranch by
    /// Reset.
    /// </summary>
    protected int fusePosStandardBranchCounter = -1;

    /// <summary>
    /// Returns the scene to an unplaced state. Class F nodes, and class G nodes other than
    /// FirstTrackPiece, stay attached, while every other node is detached.
    /// </summary>
    protected override void Restart()
    {
        LevelNode1[] LevelNodesInScene = FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < LevelNodesInScene.Length; i++)
        {
            LevelNode1 Lnode = LevelNodesInScene[i];
            //Enforce that a track piece cannot be detached.
            if(Lnode.nodeClass == LevelNode1.NodeClass.F) continue;
            if (Lnode.nodeClass == LevelNode1.NodeClass.G && Lnode != FirstTrackPiece) continue;
            Lnode.DetachFromAll();
        }
        // Two empty lists are created, so code that indexes PlacedNodes[0] or PlacedNodes[1] finds
        // both present after a restart.
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        List<LevelNode1> removeFromNotPlaced = new List<LevelNode1>();
        // Builds the exclusion list. The nodes kept attached above, plus RatEntrace, are not
        // offered for placement again.
        foreach (var VARIABLE in LevelNodesInScene)
        {
            if ((VARIABLE.nodeClass == LevelNode1.NodeClass.G && VARIABLE != FirstTrackPiece) || VARIABLE.nodeClass == LevelNode1.NodeClass.F)
            {
                removeFromNotPlaced.Add(VARIABLE);
            }
            if (VARIABLE == RatEntrace)
            {
                //skip the rat entrance
                removeFromNotPlaced.Add(VARIABLE);
            }
        }
        // Every scene node is added first and the excluded ones are removed after. A null
        // RatEntrace matches no found node, so nothing extra is removed in that case.
        NonPlacedNodes.AddRange(LevelNodesInScene);
        foreach (var VARIABLE in removeFromNotPlaced)
            NonPlacedNodes.Remove(VARIABLE);

        // Emptied so that no door from the previous layout stays recorded as connected.
        connectedDoorWays.Clear();
    }

    public override void Reset()
    {
        base.Reset();
        // Restores the stored fuse position only when a value was stored. With -1, the current
        // fusePosOnStandardBranch is left as it is.
        if(fusePosStandardBranchCounter != -1)
        {
            fusePosOnStandardBranch = fusePosStandardBranchCounter;
        }
    }
}
#endregion
/// <summary>
/// Doorway that moves SpecialMesh out from under itself when joined to another doorway of the same
/// type, and back under itself when that join is severed.
/// </summary>
public class DoorWay1_CanyonSpecial : DoorWay1
{
    public GameObject SpecialMesh;
    /// <summary>
    /// Override attach to. This is called to attach this doorway to a door.
    /// </summary>
    public override bool attachTo(DoorWay1 otherDoor, bool first)
    {
        var TempOtherDoor = otherDoor.GetComponent<DoorWay1_CanyonSpecial>();
        if (TempOtherDoor != null)
        {
            if(SpecialMesh != null)
                SpecialMesh.transform.parent = transform.parent;
        }
        // Only the initiating call (first true) refuses a door that is already attached. The reply
        // call made by the other door skips this check.
        if (otherDoor.attached && first == true)
        {
            Debug.LogError("door you are trying to attach to is already attached");
            return false;
        }
        if (first == true)
        {

            //first attach in the chain that needs to attach both items.
            if (!otherDoor.attached)
            {
                //set our own internal connection data to be able to navigate the tree in case we wanna change how we attach.
                attachedTo = otherDoor;
                //call attachTo on the other doorway
                bool doorWantsToAttach = otherDoor.attachTo(this, false);
                //if he doesn't attach, then we should intiate a panic
                if (doorWantsToAttach == false)
                {
                    Debug.LogError(otherDoor + " does not want to attach to " + this);
                    // attachedTo is cleared so that a refused attach leaves this door unjoined.
                    attachedTo = null;
                    return false;
                }
                // The portal and the opening happen only after both sides have agreed. This side
                // opens with false and the replying side opens with true.
                AttachPortal(otherDoor);
                OpenDoorWay(false);
            }
        }
        else
        {
            //since this is the 2nd part of the attach chain, just attach ourselves and open.
            attachedTo = otherDoor;
            OpenDoorWay(true);
        }
        return true;
    }

    /// <summary>
    /// Mirrors attachTo. SpecialMesh goes back under this doorway and the door closes. The first
    /// call then severs the other side with first false, so that side does not call back.
    /// </summary>
    public override void severAttachement(DoorWay1 otherDoor, bool first)
    {
        var TempOtherDoor = otherDoor.GetComponent<DoorWay1_CanyonSpecial>();
        if (TempOtherDoor != null)
        {
            if(SpecialMesh != null)
                SpecialMesh.transform.parent = transform;
        }
        CloseDoorWay();
        if (first == true)
        {
            //first attach in the chain that needs to sever both items.
            attachedTo = null;
            //call sever attachement on the other doorway
            otherDoor.severAttachement(this, false); //make sure we do not have a super loop
            //Also sever the portal
            if (myPortal != null)
            {
                // Clearing FrontSector drops the portal's link to the sector on the other side.
                myPortal.FrontSector = null;
            }
        }
        else
        {
            //since this is the 2nd part of the attach chain, just sever our connections
            if (myPortal != null)
            {
                myPortal.FrontSector = null;
            }
            attachedTo = null;
        }
    }
}
public class Doorway1_EndDoor : DoorWay1
{
    // The end door's blocking collider, switched on once its room is placed, and its bounds then.
    public Collider ColliderReference;
    public Bounds readOnlyLocalBounds;

}
public class Doorway1_StartDoor : DoorWay1
{

}
/// <summary>
/// Canyon generator that, once a layout exists, lays a trail of beacon objects along a navigation
/// path from the first placed room's door toward the last one.
/// </summary>
public class LevelGeoGeneratorCanyon : LevelGeoGenerator
{
    public int PodMin, PodMax;
    protected List<EscapePodSpawnable> ChoosenPods = new List<EscapePodSpawnable>();
    public bool StartPreviouslyExists;
    public GameObject Beacon;

    public int MerchantIndex;
    protected LevelNode1 Merchant;
    protected Seeker OurSeeker;
    /// <summary>
    /// Index into PlacedNodes[0] of the room whose door is the current path target; -1 before any
    /// search.
    /// </summary>
    protected int pathAttempted = -1;

    /// <summary>
    /// Unhooks the callback and destroys the seeker's object. It returns at once when no seeker
    /// exists, so it can be called before every new search.
    /// </summary>
    private void ReleaseSeeker()
    {
        if (OurSeeker == null) return;
        OurSeeker.pathCallback -= BeaconPathFinished;
        Destroy(OurSeeker.gameObject);
        OurSeeker = null;
    }

    /// <summary>
    /// An empty path makes the search retry toward the previous placed room, one index back per
    /// failure. For example, with five placed rooms the targets are indices 4, 3, 2, 1 and 0, and a
    /// failure at 0 releases the seeker.
    /// </summary>
    private void BeaconPathFinished(Path p)
    {
        if (p.path.Count == 0)
        {
            Debug.Log("Path Failed " + PlacedNodes[0][pathAttempted].gameObject.name);
            {
                if (pathAttempted <= 0)
                {
                    ReleaseSeeker();
                    return;
                }
                pathAttempted--;
                OurSeeker.StartPath(PlacedNodes[0][0].getNeighbors[0].neighborDoor.transform.position, PlacedNodes[0][pathAttempted].getNeighbors[0].neighborDoor.transform.position);
                return;
            }
        }
        else
        {
            Debug.Log("Path Succeeded " + PlacedNodes[0][pathAttempted].gameObject.name);
            int TotalPath = p.path.Count;
            List<GameObject> myGameObjects = new List<GameObject>();
            // Beacons start at a random path index from 3 to 7 and step 9 or 10 points at a time,
            // because integer Random.Range excludes the maximum. For example, a start of 5 with
            // steps of 9 and 10 gives indices 5, 14 and 24.
            for (int i = Random.Range(3, 8); i < TotalPath; i += Random.Range(9, 11))
            {
                GameObject Beaconed = Instantiate(Beacon);
                Beaconed.transform.position = p.vectorPath[i];
                // Casts down from 4 units above the path point, over 10 units, against the World
                // layer only. On a hit the beacon is sunk up to a quarter unit into the ground;
                // otherwise it is destroyed and left out of the list.
                Ray r7 = new Ray(Beaconed.transform.position + Vector3.up * 4, Vector3.down);
                RaycastHit hit;
                if (Physics.Raycast(r7, out hit, 10, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
                {
                    Beaconed.transform.position = hit.point + (Random.value / 4) * Vector3.down;
                    myGameObjects.Add(Beaconed);
                }
                else
                {
                    Destroy(Beaconed);
                }
            }

            for (int i = 0; i < myGameObjects.Count; i++)
            {
                Vector3 myForwardVector;
                Vector3 myPos;
                // myForwardVector holds this beacon's position and myPos holds the point it should
                // face: the next beacon, or for the last beacon, the first neighbour door of the
                // last placed room.
                if (i + 1 != myGameObjects.Count)
                {
                    myForwardVector = myGameObjects[i].transform.position;
                    myPos = myGameObjects[i + 1].transform.position;
                }
                else
                {
                    myForwardVector = myGameObjects[i].transform.position;
                    myPos = PlacedNodes[0][PlacedNodes[0].Count - 1].getNeighbors[0].neighborDoor.transform.position;
                }
                // Matching the heights keeps the facing direction level, so LookRotation gets no
                // pitch from uneven ground.
                myPos.y = myForwardVector.y;
                Vector3 curForward = (myPos - myForwardVector).normalized;
                myGameObjects[i].transform.rotation = Quaternion.LookRotation(curForward, Vector3.up);
                // Each axis gets a random whole-degree tilt from -20 to 20, applied on top of the
                // level facing.
                var TiltX = (int)(Random.value * 40) - 20;
                var TiltY = (int)(Random.value * 40) - 20;
                var TiltZ = (int)(Random.value * 40) - 20;

                myGameObjects[i].transform.rotation *= Quaternion.Euler(TiltX, TiltY, TiltZ);
            }
            ReleaseSeeker();
            Debug.Log("Completed path " + p.path.Count);
        }

    }

    /// <summary>
    /// Waits one frame, then replaces any earlier seeker with a new one on a fresh object. It
    /// searches from the first placed room's door to the last placed room's door, and
    /// BeaconPathFinished receives the result.
    /// </summary>
    public override IEnumerator Internal_LightPick()
    {
        yield return new YieldInstruction();
        {

            ReleaseSeeker();
            GameObject g = new GameObject("Beacon", typeof(Seeker));
            OurSeeker = g.GetComponent<Seeker>();
            Vector3 StartPath = PlacedNodes[0][0].getNeighbors[0].neighborDoor.transform.position;
            Vector3 endPath = PlacedNodes[0][PlacedNodes[0].Count - 1].getNeighbors[0].neighborDoor.transform.position;

            // The first target is the last placed room; each failure steps this index back.
            pathAttempted = PlacedNodes[0].Count - 1;
            OurSeeker.drawGizmos = true;
            OurSeeker.StartPath(StartPath, endPath);
            OurSeeker.pathCallback += BeaconPathFinished;
        }
    }

    /// <summary>
    /// Tries to join node1 to node2 through one matching pair of free doors. Door sizes are tested
    /// widest first and pairs in random order, and the method returns true on the first snap that
    /// SnapToMyDoor accepts.
    /// </summary>
    protected override bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision = null)
    {
        var node1StartDoor = false;
        var node2EndDoor = false;

        // A node whose first door is a start or end door is restricted: node1 may then use only
        // its start doors, and node2 only its end doors.
        if (node1.readonlyDoors[0].GetComponent<Doorway1_EndDoor>() != null || node1.readonlyDoors[0].GetComponent<Doorway1_StartDoor>() != null)
        {
            node1StartDoor = true;
        }

        if (node2.readonlyDoors[0].GetComponent<Doorway1_EndDoor>() != null ||
            node2.readonlyDoors[0].GetComponent<Doorway1_StartDoor>() != null)
        {
            node2EndDoor = true;
        }

        List<DoorWay1> nodeOneList = node1.readonlyDoors.ToList();
        if (node1StartDoor)
        {
            nodeOneList = nodeOneList.Where(n => n.GetComponent<Doorway1_StartDoor>() != null).ToList();
        }
        List<DoorWay1> nodeTwoList = node2.readonlyDoors.ToList();
        if (node2EndDoor)
        {
            nodeTwoList = nodeTwoList.Where(n => n.GetComponent<Doorway1_EndDoor>() != null).ToList();
        }

        // Keeps one door per distinct Dimension of node1, so sizes that only node2 has are never
        // tried.
        List<DoorWay1> distinctDims = nodeOneList.GroupBy(n => n.Dimension).Select(n => n.First()).ToList();

        distinctDims = distinctDims.OrderByDescending(d => d.Dimension.x).ToList();


        foreach (var n in distinctDims)
        {
            List<DoorWay1> getDoorsOne = nodeOneList.Where(d => (d.Dimension == n.Dimension && !d.attached)).ToList();
            List<DoorWay1> getDoorsTwo = nodeTwoList.Where(d => (d.Dimension == n.Dimension && !d.attached)).ToList();

            // A size with no free door on either side is skipped.
            if (getDoorsOne.Count < 1 || getDoorsTwo.Count < 1) continue; //skip...

            // This candidate copy is refilled for each node1 door, so every node1 door of this size
            // is tried against all node2 doors of that size.
            List<DoorWay1> getDoorsTwoCopy = new List<DoorWay1>(getDoorsTwo);


            while (getDoorsOne.Count > 0)
            {
                // Picks come from LevelGenManager.Random. Each pair is tried at most once before
                // the node1 door is dropped.
                DoorWay1 doorToAttach = getDoorsOne[LevelGenManager.Random.Next(0, getDoorsOne.Count)];
                getDoorsTwoCopy = new List<DoorWay1>(getDoorsTwo);
                while (getDoorsTwoCopy.Count > 0)
                {
                    DoorWay1 toTest = getDoorsTwoCopy[LevelGenManager.Random.Next(0, getDoorsTwoCopy.Count)];
                    if (RelevantRoomsForCollision == null)
                    {
                        // Without a given collision list, the rooms already in PlacedNodes[0] are
                        // checked.
                        RelevantRoomsForCollision = PlacedNodes[0];
                    }
                    if (node1.SnapToMyDoor(doorToAttach, node2, toTest, RelevantRoomsForCollision.ToArray(), true))
                    {
                        // Only the node1 door is recorded in connectedDoorWays.
                        connectedDoorWays.Add(doorToAttach);
                        return true;
                    }
                    getDoorsTwoCopy.Remove(toTest);
                }
                getDoorsOne.Remove(doorToAttach);
            }
        }

        return false;
    }

    /// <summary>
    /// Detaches every scene node except StartNode. All of them, StartNode included, go back into
    /// NonPlacedNodes, with one empty placed list.
    /// </summary>
    protected override void Restart()
    {
        LevelNode1[] LevelNodesInScene = FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < LevelNodesInScene.Length; i++)
        {
            LevelNode1 Lnode = LevelNodesInScene[i];
            if (Lnode == StartNode)
            {
                continue;
            }

            Lnode.DetachFromAll();

        }
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        NonPlacedNodes.AddRange(LevelNodesInScene);
        connectedDoorWays.Clear();
        UnityEngine.Debug.Log("Restarting");
    }

    public override void Reset()
    {
        base.Reset();
        // Emptying ChoosenPods means no pod choice from the previous layout survives the reset.
        ChoosenPods.Clear();
    }
}
