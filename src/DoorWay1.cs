/*
 * Links this doorway to one doorway on another room and switches its blocking geometry to match.
 * Initialize copies the serialized connection lists into the hash sets and points the portal's
 * back sector at the owning room. attachTo(other) is a two-sided handshake: the initiating door
 * (first true) links itself, asks the other door to accept with first false, and on success sets
 * its portal's front sector to the other room and opens its doorway. Severing mirrors this, with
 * each side closing its doorway again. Opening and closing toggle the renderers, colliders and
 * behaviours under the door's parent object.
 */
using System;
using System.Linq;
using Graphs;
using UnityEngine;
using System.Collections.Generic;

public class DoorWay1 : MonoBehaviour
{

    public LevelNode1 myLevelNode { get; protected set; }
    public SECTR_Portal myPortal { get; protected set; }
    /// <summary>
    /// The single door this one is linked to; null means free, which the attached property reports.
    /// </summary>
    public DoorWay1 attachedTo { get; protected set; }
    //The text that we use to connect a door to another door 
    [SerializeField]
    public HashSet<string> DoorsWeCanConnectWith = new HashSet<string>();
    //so that people can drag and drop doors that they want to connect with, starting at index [0]
    //(it uses the same strings as above)
    public List<string> DoorsConnect_List = new List<string>();
    [SerializeField]
    public HashSet<string> RoomsWeCanConnectWith = new HashSet<string>();
    public List<string> RoomConnect_List = new List<string>();

    public Vector2 Dimension;




    public string DoorID;
    public int NumOfVaildConnections;
    public const bool avoidSightLines = true;
    public GameObject MapElement;
    public bool Locked;

    [SerializeField]
    public int ClosestTriangleIndex = -1;
    [SerializeField]
    public int ClosestEdgeIndex = -1;

    public bool attached
    {
        get
        {
            return attachedTo != null;
        }
    }

    /// <summary>
    /// Adds the list entries to the hash sets without clearing them, so duplicates collapse and a
    /// second call keeps earlier entries. The portal's back sector becomes the owning room's
    /// sector; a portal on a room without a sector only logs an error.
    /// </summary>
    public virtual void Initialize(LevelNode1 owner)
    {
        this.myLevelNode = owner;
        myPortal = GetComponent<SECTR_Portal>();
        foreach (var door in DoorsConnect_List)
        {
            DoorsWeCanConnectWith.Add(door);
        }
        foreach (var room in RoomConnect_List)
        {
            RoomsWeCanConnectWith.Add(room);
        }
        if (myPortal != null)
        {
            if (owner.mySector != null)
            {
                myPortal.BackSector = owner.mySector;
            }
            else
            {
                UnityEngine.Debug.LogError(owner.name + " does not have proper sectr core set up");
            }
        }
    }

    /// <summary>
    /// Builds a room from a prefab at this doorway, facing out of it, indexed and ready to place.
    /// </summary>
    public LevelNode1 LevelNodeInstanceFabric(GameObject nodePrefab)
    {
        // The new room starts at the doorway, turned to face against its forward direction; the
        // generators then move and reparent it.
        GameObject go = Instantiate(nodePrefab, transform.position, Quaternion.LookRotation(-transform.forward));
        LevelNode1 node = go.GetComponent<LevelNode1>();
        // Indexing runs once per room; an already indexed room is returned unchanged.
        if (node != null && !node.isIndexed)
        {
            node.indexSelf();
        }
        return node;
    }

    public virtual bool attachTo(DoorWay1 otherDoor)
    {
        return attachTo(otherDoor, true);
    }

    public virtual void severeAttachement(DoorWay1 otherDoor)
    {
        severAttachement(otherDoor, true);
    }

    public virtual bool attachTo(DoorWay1 otherDoor, bool first)
    {
        IEnumerable<DoorWay1> Find_Neighbour_Doors;
        int numOfAttachedDoors;
        // The sight-line check applies outside the Murderzone and SpeedZone, not to the
        // generator's start or end room, and only when this room has more than two doors. While
        // fewer than three of them are attached, the link is refused if any other attached door
        // lies within 30 degrees of otherDoor's forward direction, measured from otherDoor's
        // position: one straight ahead gives 0 degrees and is refused, one 45 degrees off is
        // allowed. The answering call runs the same check from its own room.
        if (LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone)
            if (myLevelNode != LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode && myLevelNode != LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.StartNode && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
                if (myLevelNode.readonlyDoors.Count > 2)
                {
                    Find_Neighbour_Doors = myLevelNode.readonlyDoors.Where(n => n.attached);//All Doors that are attached to the level node this doorway is attached to

                    numOfAttachedDoors = myLevelNode.readonlyDoors.Where(n => n.attached).Count();// How Many Doors are attached to this node
                    if (numOfAttachedDoors < 3)
                    {

                        if (Find_Neighbour_Doors != null)
                        {
                            foreach (var AttachedTo in Find_Neighbour_Doors)
                            {
                                if (AttachedTo == this) //First DoorWay is usually the One doing the scanning, so this is ok
                                {
                                    continue;
                                }

                                Vector3 ourDoor = otherDoor.transform.forward;
                                Vector3 otherDoorAttachTo = AttachedTo.transform.position - otherDoor.transform.position;

                                if (Vector3.Angle(ourDoor, otherDoorAttachTo.normalized) < 30)
                                {
                                    return false; //Too close to other DoorWay, not going to attach to the door way
                                }

                            }
                        }
                    }

                }

        // Only the initiating call rejects an already attached target; the answering call (first
        // false) overwrites its own link without checking.
        if (otherDoor.attached && first)
        {
            UnityEngine.Debug.LogError("door you are trying to attach to is already attached");
            return false;
        }
        if (first)
        {
            if (!otherDoor.attached)
            {
                // The link is set before the other door is asked; if it refuses, the link is
                // cleared and no portal or geometry is touched.
                attachedTo = otherDoor;
                var attached = otherDoor.attachTo(this, false);
                if (!attached)
                {
                    UnityEngine.Debug.LogError(otherDoor + " does not want to attach to " + this);
                    attachedTo = null;
                    return false;
                }
                // Only the initiator's portal gets a front sector, and it keeps its portal while
                // hiding the blocking geometry; the answering door deactivates its whole parent
                // object instead.
                AttachPortal(otherDoor);
                OpenDoorWay(false);

            }
        }
        else
        {
            attachedTo = otherDoor;
            OpenDoorWay(true);
        }
        return true;
    }

    public virtual void severAttachement(DoorWay1 otherDoor, bool first)
    {
        // Both sides restore their blocking geometry and clear their link and their portal's front
        // sector; only the initiating call notifies the other door, which ends the recursion.
        CloseDoorWay();
        if (first)
        {
            attachedTo = null;
            otherDoor.severAttachement(this, false);
            if (myPortal != null)
            {
                myPortal.FrontSector = null;
            }
        }
        else
        {
            if (myPortal != null)
            {
                myPortal.FrontSector = null;
            }
            attachedTo = null;
        }
    }

    protected virtual void OpenDoorWay(bool removePortal)
    {
        if (removePortal)
        {
            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            var portal = GetComponentInChildren<SECTR_Portal>();
            if (portal != null)
            {
                // Gathered before the portal is moved, so its former siblings are still disabled;
                // components on inactive objects are left out, as GetComponentsInChildren skips
                // them by default.
                var children = portal.transform.parent.GetComponentsInChildren<Component>();
                if (portal.transform.parent != transform.parent)
                {
                    // After the move, CloseDoorWay's scan of this door's parent also reaches the
                    // portal.
                    portal.transform.parent = transform.parent;
                }
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i] == null) continue;
                    if (children[i] == portal) continue;
                    if ((children[i]).GetType().IsSubclassOf(typeof(Renderer)))
                    {
                        ((Renderer)(children[i])).enabled = false;
                    }
                    else if ((children[i]).GetType().IsSubclassOf(typeof(Collider)))
                    {
                        ((Collider)(children[i])).enabled = false;
                    }
                    else if ((children[i]).GetType().IsSubclassOf(typeof(Behaviour)))
                    {
                        ((Behaviour)(children[i])).enabled = false;
                    }
                }
            }
            else
            {
                Debug.Log(gameObject.transform.root.name + " why don't I have a sectr portal?  " + DoorID);
            }
        }
    }

    protected virtual void CloseDoorWay()
    {
        // Reactivated first so that GetComponentsInChildren, which skips inactive objects by
        // default, can find the components below.
        if (!transform.parent.gameObject.activeSelf)
        {
            transform.parent.gameObject.SetActive(true);
        }
        // Every renderer, collider and behaviour under the parent is enabled, including any that
        // were disabled for other reasons.
        var children = transform.parent.GetComponentsInChildren<Component>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i] == null) continue;
            if ((children[i]).GetType().IsSubclassOf(typeof(Renderer)))
            {
                ((Renderer)(children[i])).enabled = true;
            }
            else if ((children[i]).GetType().IsSubclassOf(typeof(Collider)))
            {
                ((Collider)(children[i])).enabled = true;
            }
            else if ((children[i]).GetType().IsSubclassOf(typeof(Behaviour)))
            {
                ((Behaviour)(children[i])).enabled = true;
            }
        }
    }

    /// <summary>
    /// Restores the blocking geometry without touching attachedTo or the portal's sectors.
    /// </summary>
    public void SilentCloseDoor()
    {
        CloseDoorWay();
    }

    protected virtual void AttachPortal(LevelNode1 ln)
    {
        // Leaves the front sector unchanged if the other room has no sector or this door has no
        // portal.
        if (ln.mySector != null && myPortal != null)
        {
            myPortal.FrontSector = ln.mySector;
        }
    }

    protected void AttachPortal(DoorWay1 otherDoor)
    {
        AttachPortal(otherDoor.myLevelNode);
    }

    private void OnDrawGizmos()
    {
        Vector3 myDir = transform.TransformDirection(Vector3.forward) * 5;
        Gizmos.DrawRay(transform.position, myDir);
    }
}
