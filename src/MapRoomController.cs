/*
 * Maintains the map-screen outline of one level room, where each Data entry pairs a piece of
 * outline geometry (MapRoot) with the room object it stands for (DoorNodeRoot). At Start the
 * controller registers itself as its LevelNode1's MapUIOutline and repaints the outline with the
 * shared map material. MatchRoomState then switches each entry between an open and a closed look
 * based on doorway or monster-closet state, and SetRoomDefault closes them all. The static
 * BuildDoorMesh places a scaled doorway marker under a node's outline. PerformSearch rebuilds Data
 * by name matching, and Reset restores full visibility.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Start also runs in edit mode, so registration and the material repaint happen in the editor too.
/// </summary>
[ExecuteInEditMode]
public class MapRoomController : MonoBehaviour
{
    [System.Serializable]
    public struct MapGeoRelationshop
    {
        public GameObject MapRoot;
        public GameObject DoorNodeRoot;
        public bool OpenDoorWay;

        public MapGeoRelationshop(GameObject maproot, GameObject doornoderoot, bool opendoor)
        {
            this.MapRoot = maproot;
            this.DoorNodeRoot = doornoderoot;
            this.OpenDoorWay = opendoor;
        }

        /// <summary>
        /// In the closed look, renderers on MapRoot and its direct children are shown and deeper
        /// descendants are hidden, then the root's own renderer is hidden, so only direct children
        /// stay visible. This assumes MapRoot has a MeshRenderer of its own.
        /// </summary>
        public void CloseDoor()
        {
            MeshRenderer[] allRenderers = MapRoot.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer mr in allRenderers)
            {
                mr.enabled = true;
                //this should ignore just the root component one.
                if(mr.transform.parent != MapRoot.transform && mr.transform != MapRoot.transform)
                {
                    mr.enabled = false;
                }
            }
            MapRoot.GetComponent<MeshRenderer>().enabled = false;
        }
        /// <summary>
        /// The open look is the inverse: every renderer under MapRoot is hidden and only the root's
        /// own renderer is shown.
        /// </summary>
        public void OpenDoor()
        {
            MeshRenderer[] allRenderers = MapRoot.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in allRenderers)
            {
                mr.enabled = false; 
            }
            MapRoot.GetComponent<MeshRenderer>().enabled = true;
        }
    }
    /// <summary>
    /// The literal values in BuildDoorMesh equal these sizes: Icarus uses widths 4/10 and drops
    /// 2/4, Complex 8/20, Canyon 6/20 (the BC values) and Cave 5/16 (the Burbs values).
    /// </summary>
    protected const int Icarus_TileSize = 10;
    protected const int Icarus_PlugSize = 4;
    protected const int Icarus_TileHeight = 4;
    protected const int Icarus_PlugHeight = 2;

    protected const int BC_TileSize = 20;
    protected const int BC_PlugSize = 6;
    protected const bool BC_Bottom = true;

    protected const int Burbs_TileSize = 16;
    protected const int Burbs_PlugSize = 5;
    protected const bool Burbs_Bottom = true;

    protected const int Complex_TileSize = 20;
    protected const int Complex_PlugSize = 8;
    protected const bool Complex_Bottom = true;

    /// <summary>
    /// The marker prefab is loaded from Resources on first access and cached in a static shared by
    /// all instances.
    /// </summary>
    protected static GameObject _DoorwayMesh = null;
    protected static GameObject DoorwayMesh
    {
        get
        {
            if(_DoorwayMesh == null)
            {
                _DoorwayMesh = Resources.Load("DoorMapMesh") as GameObject;
            }
            return _DoorwayMesh;
        }
    }
    public bool TryMakeRelationship = false;
    public bool UseExactName = false;
    public List<MapGeoRelationshop> Data;
    public Transform PlayArea = null;
    public bool ShowAll = false;
    public bool ShowBaseRoomOnly = false;
    protected LevelNode1 myNode = null;
    protected static Material _BlockedPathMat = null;
    public static Material BlockedPathMat
    {
        get
        {
            if(_BlockedPathMat == null)
            {
                _BlockedPathMat = Resources.Load("Materials/MapOutlineLockedDoor") as Material;
            }
            return _BlockedPathMat;
        }
    }
    protected static Material _OpenedPathMat = null;
    public static Material OpenedPathMat
    {
        get
        {
            if(_OpenedPathMat == null)
            {
                _OpenedPathMat = Resources.Load("Materials/MapOutlineLockedDoor") as Material;
            }
            return _OpenedPathMat;
        }
    }

    public void Start()
    {
        // Only a room whose root has a LevelNode1 is registered; without one, myNode stays null
        // and MatchRoomState does nothing.
        myNode = transform.root.GetComponent<LevelNode1>();
        if(myNode != null)
        {
            myNode.MapUIOutline = this.gameObject;
            FixPBMaterials();
        }
    }
    public void FixPBMaterials()
    {
        for(int i=0; i < Data.Count; ++i)
        {
            GameObject g = Data[i].MapRoot;
            if(g == null)
            {
                continue;
            }
            pb_Object pb = g.GetComponent<pb_Object>();
            if(pb != null)
            {
                // Every face of a pb_Object gets the shared outline material; a MapRoot without a
                // pb_Object keeps its material.
                pb.SetFaceMaterial(pb.faces, LevelNode1.MapOutlineMaterial);
            }
        }
    }
    //goes off of what the doorway says it is. 
    public static void BuildDoorMesh(DoorWay1 dw)
    {
        // A node with no registered outline gets no marker, and its MapElement is left unchanged.
        if(dw.myLevelNode.MapUIOutline == null)
        {
            return;
        }
        // The outline is moved to the scene root before the marker is parented to it.
        if(dw.myLevelNode.MapUIOutline.transform.parent != null)
        {
            dw.myLevelNode.MapUIOutline.transform.parent = null;
        }

        GameObject g = GameObject.Instantiate(DoorwayMesh) as GameObject;
        if(g == null)
        {
            return;
        }
        g.transform.rotation = dw.transform.rotation;
        // The marker starts half a unit above the doorway, and the Icarus case lowers it further.
        g.transform.position = dw.transform.position + (Vector3.up * .5f);
        //based off of the zone.
        switch(LevelGenManager.CurrentZone)
        {
            // For example, an Icarus doorway with equal x and y dimensions ends up 1.5 below the
            // doorway (0.5 - 2) and 4 wide; otherwise it is 3.5 below and 10 wide. Zones without a
            // case keep the prefab's scale.
            case LevelGenManager.eCurrentZone.Icarus:
                //still dependent on 2 tiles still.
                if(dw.Dimension.x == dw.Dimension.y)
                {
                    g.transform.position -= Vector3.up * 2;
                    //well only change scale after modification.
                    g.transform.localScale = new Vector3(4, 1, 1);

                }
                else
                {
                    g.transform.position -= Vector3.up * 4;
                    g.transform.localScale = new Vector3(10, 1, 1);
                }
                break;
            case LevelGenManager.eCurrentZone.Canyon:
                if(dw.Dimension.x != 20f)
                {
                    g.transform.localScale = new Vector3(6, 1, 1);
                }
                else
                {
                    g.transform.localScale = new Vector3(20, 1, 1);
                }
                break;
            case LevelGenManager.eCurrentZone.Cave:
                //could be either size
                if(dw.Dimension.x == dw.Dimension.y)
                {
                    g.transform.localScale = new Vector3(5, 1, 1);
                }
                else
                {
                    g.transform.localScale = new Vector3(16, 1, 1);
                }
                break;
            case LevelGenManager.eCurrentZone.Complex:
                if(dw.Dimension.x == dw.Dimension.y)
                {
                    g.transform.localScale = new Vector3(8, 1, 1);
                }
                else
                {
                    g.transform.localScale = new Vector3(20, 1, 1);
                }
                break;
        }
        // Parenting keeps the world position, so the placement above survives the move under the
        // outline.
        g.transform.SetParent(dw.myLevelNode.MapUIOutline.transform, true);
        dw.MapElement = g;
        // A locked doorway paints its own marker with BlockedPathMat, and also the marker of the
        // doorway it is attached to if that marker exists.
        if(dw.Locked)
        {
            if(dw.MapElement != null)
            {
                Renderer r = dw.MapElement.GetComponentInChildren<Renderer>();
                r.material = BlockedPathMat;
            }
            if(dw.attachedTo != null && dw.attachedTo.MapElement != null)
            {
                Renderer r = dw.attachedTo.MapElement.GetComponentInChildren<Renderer>();
                r.material = BlockedPathMat;
            }
        }
    }

    /// <summary>
    /// This needs myNode from Start; entries with no DoorNodeRoot are skipped and keep their
    /// current look.
    /// </summary>
    public void MatchRoomState()
    {
        if(myNode == null)
        {
            return;
        }
        //we know which doors are open.
        foreach(MapGeoRelationshop mgr in Data)
        {
            //it's ignored
            if(mgr.DoorNodeRoot == null)
            {
                continue;
            }
            MonsterCloset mc = mgr.DoorNodeRoot.GetComponent<MonsterCloset>();
            //if it's a monster closet, we're going to do something completely different with it. 
            if(mc != null)
            {
                // An opened monster closet is recoloured with the monster-closet material before
                // it is shown open. pb_Object faces are set directly, and plain renderers get the
                // material as their sharedMaterial.
                if(mc.isOpened)
                {
                    MeshRenderer[] mrs = mgr.MapRoot.GetComponentsInChildren<MeshRenderer>();
                    foreach(MeshRenderer mr in mrs)
                    {
                        
                        pb_Object pb = mr.GetComponent<pb_Object>();
                        if(pb != null)
                        {
                            pb.SetFaceMaterial(pb.faces, LevelNode1.MapOutlineMaterial_MonsterCloset);
                        }
                        else
                        {
                            mr.sharedMaterial = LevelNode1.MapOutlineMaterial_MonsterCloset;
                        }
                    }
                    mgr.OpenDoor();
                }
                else
                {
                    mgr.CloseDoor();
                }
            }
            else
            {
                // Ordinary entries follow the doorways parented directly to DoorNodeRoot, where
                // attached means open. If several doorways match, the last one in readonlyDoors
                // decides; if none match, the entry is left unchanged.
                foreach(DoorWay1 dw in myNode.readonlyDoors)
                {
                    if(dw.transform.parent == mgr.DoorNodeRoot.transform)
                    {
                        if(dw.attached)
                        {
                            mgr.OpenDoor();
                        }
                        else
                        {
                            mgr.CloseDoor();
                        }
                    }
                }
            }
        }    
    }
    /// <summary>
    /// Closes every entry, whatever the doorway state.
    /// </summary>
    public void SetRoomDefault()
    {
        foreach (MapGeoRelationshop mgr in Data)
        {
            mgr.CloseDoor();
        }  
    }

    /// <summary>
    /// Unity calls Reset from the editor; it reactivates every MapRoot and shows all of its
    /// renderers, undoing any open or closed look.
    /// </summary>
    private void Reset()
    {
        foreach(MapGeoRelationshop mgr in Data)
        {
            mgr.MapRoot.SetActive(true);
            MeshRenderer[] mrs = mgr.MapRoot.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer mr in mrs)
            {
                mr.enabled = true;
            }
        }   
    }
    /// <summary>
    /// Clears Data and PlayArea, then for each direct child except Camera and Lamp looks for a
    /// different transform anywhere under the root with the same name. Unless UseExactName is set,
    /// candidate names have [ ] ( ) - and spaces turned into underscores, so 'Door (1)' matches a
    /// child named 'Door__1_'.
    /// </summary>
    private void PerformSearch()
    {
        Data = new List<MapGeoRelationshop>();
        PlayArea = null;
        Transform[] possibleMatches = transform.root.GetComponentsInChildren<Transform>();
        bool messed = false;
        bool foundPlayArea = false;
        foreach(Transform t in transform)
        {
            if(t.name == "Camera" || t.name == "Lamp")
            {
                continue;
            }
            bool foundOne = false;
            foreach(Transform compare in possibleMatches)
            {
                string changeName = compare.name;
                if(!UseExactName)
                {
                    changeName = changeName.Replace('[', '_');
                    changeName = changeName.Replace(']', '_');
                    changeName = changeName.Replace('(', '_');
                    changeName = changeName.Replace(')', '_');
                    changeName = changeName.Replace('-', '_');
                    changeName = changeName.Replace(' ', '_');
                }
                // A second match logs the child and removes its entry. foundOne stays true, so
                // later matches only repeat the log and removal, and the child ends up with no
                // entry.
                if(changeName == t.name && t != compare)
                {
                    if(!foundOne)
                    {
                        MapGeoRelationshop mgr = new MapGeoRelationshop(t.gameObject, compare.gameObject, false);
                        Data.Add(mgr);
                        foundOne = true;
                    }
                    else
                    {
                        UnityEngine.Debug.Log(t.name + "multiple hits coming from this?", t);
                        RemoveByMapGO(t.gameObject);
                        messed = true;
                    }
                }
            }
            if(!foundOne)
            {
                // An unmatched child named playarea becomes PlayArea instead of counting as a
                // failure.
                if(t.name == "playarea")
                {
                    PlayArea = t;
                    foundPlayArea = true;
                }
                else
                {
                    UnityEngine.Debug.Log(t.name + " cannot find matching doorway?", t);
                    messed = true;
                }
            }
        }
        // The success message is logged only when no child was unmatched or matched more than
        // once.
        if(!messed)
        {
            UnityEngine.Debug.Log("Completed Successfully");
        }
        if(!foundPlayArea)
        {
            UnityEngine.Debug.Log("There is no area named 'playarea' ??");
        }
    }
    public void RemoveByMapGO(GameObject g)
    {
        // A default struct has a null MapRoot, which stands for not found. The last entry with
        // this MapRoot is kept, and List.Remove then drops the first entry equal to it field by
        // field.
        MapGeoRelationshop found = new MapGeoRelationshop();
        foreach(MapGeoRelationshop mgr in Data)
        {
            if(mgr.MapRoot == g)
            {
                found = mgr;
            }
        }
        if(found.MapRoot != null)
        {
            Data.Remove(found);
        }
    }
}
