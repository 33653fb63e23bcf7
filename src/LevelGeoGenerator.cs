using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Places room pieces into branches by snapping free doorways of equal size together, then rolls
/// random break, flicker and off states for the level's lights.
/// </summary>
public class LevelGeoGenerator : MonoBehaviour {
// Level Flow

protected List<LevelNode1> NonPlacedNodes = new List<LevelNode1>();
/// <summary>
/// Room indices that may be drawn, filled by BuildValidNodeList.
/// </summary>
protected List<int> ValidNodes = new List<int>();
protected List<DoorWay1> connectedDoorWays = new List<DoorWay1>();

/// <summary>
/// Keyed by object name, so several copies of one room share a list.
/// </summary>
protected Dictionary<string, List<LevelNode1>> NodeMap;
/// <summary>
/// Keyed by DoorID; doorways with the same ID from different rooms share a list.
/// </summary>
protected Dictionary<string, List<DoorWay1>> DoorMap;
public List<List<LevelNode1>> PlacedNodes = new List<List<LevelNode1>>();
public List<LevelNode1> UnAggroableNodes = new List<LevelNode1>();
public int roomIndexStart;
public int TotalRooms;
protected int NumPlaced;

public int startingNode;
[HideInInspector]
public int trueStartingNode = -1;
public int endingNode;
public int[] Skip;
public int[] BonusRange;
public int[] singleLevelAdditions; //for additions that should only be in their corresponding level.
public int FirstPassCount = 5, SecondPassCount = 3;

// Light Logic
[Tooltip("Fixture + Area Lights")]
public float ChanceLightOff;
[Tooltip("Fixture Only")]
public float ChanceLightBreak;
[Tooltip("Fixture + Area Lights")]
public float ChanceFlickering;
public LevelNode1 StartNode;
public LevelNode1 EndNode;

/// <summary>
/// Each entry of PlacedNodes is one branch, so this counts branches rather than rooms.
/// </summary>
public int BranchCount
{
    get
    {
        return PlacedNodes.Count;
    }
}

/// <summary>
/// Clears state for a fresh generation, swapping in new lists so earlier references keep their old
/// contents; NodeMap, DoorMap and the Murder fields are left alone.
/// </summary>
public virtual void Reset() {
    StartNode = null;
    EndNode = null;
    NumPlaced = 0;
    NonPlacedNodes = new List<LevelNode1>();
    connectedDoorWays = new List<DoorWay1>();
    ValidNodes = new List<int>();
    PlacedNodes = new List<List<LevelNode1>>();
}

protected AsyncOperation AO;
public ScriptedMovement[] movements;
protected int sceneIndex;

public List<DoorWay1> ConnectedDoorWays
{
    get
    {
        return connectedDoorWays;
    }
}

/// <summary>
/// Read-only views wrap the live lists, so later placements still show through them.
/// </summary>
public ReadOnlyCollection<ReadOnlyCollection<LevelNode1>> GetAllBranches
{
    get
    {
        List<ReadOnlyCollection<LevelNode1>>
            list = new List<ReadOnlyCollection<LevelNode1>>();
        for (int i = 0; i < PlacedNodes.Count; i++) {
            list.Add(PlacedNodes[i].AsReadOnly());
        }
        return list.AsReadOnly();
    }
}

public ReadOnlyCollection<LevelNode1> GetBranch(int i)
{
    return PlacedNodes[i].AsReadOnly();
}

#region All Children Find

public virtual List<LevelNode1> CurrentlyPlacedNodes
{
    get
    {
        List<LevelNode1> _levelNodes = new List<LevelNode1>();
        for (int i = 0; i < PlacedNodes.Count; i++) {
            _levelNodes.AddRange(PlacedNodes[i]);
        }
        // A room may sit in more than one branch, so duplicates and destroyed (null) entries are
        // dropped.
        return _levelNodes.Distinct().Where(n => n != null).ToList();
    }
}

// The placed rooms without the empty entries an override may list (IcarusFour lists its Merchant, never set).
protected List<LevelNode1> PlacedRooms { get { return CurrentlyPlacedNodes.Where(n => n != null).ToList(); } }

#endregion

#region Generator

/// <summary>
/// Yields once before picking, so the lights are chosen a frame after the coroutine starts.
/// </summary>
public virtual IEnumerator Internal_LightPick()
{
    yield return new YieldInstruction();
    DoLightPicks();
}

protected virtual void DoLightPicks() {
    List<IBreakableLight> BreakableLights = new List<IBreakableLight>();
    // FindObjectsOfType runs again on every pass and for every index, so the scene must not change
    // during these loops.
    for (int i = 0; i < FindObjectsOfType<AreaLightSwitch>().Length; i++) {
        BreakableLights.Add(FindObjectsOfType<AreaLightSwitch>()[i]);
    }
    for (int i = 0; i < FindObjectsOfType<BrokenLight>().Length; i++) {
        BreakableLights.Add(FindObjectsOfType<BrokenLight>()[i]);
    }
    for (int i = 0; i < FindObjectsOfType<CaveLightBreakable>().Length; i++) {
        BreakableLights.Add(FindObjectsOfType<CaveLightBreakable>()[i]);
    }

    // Each light rolls all three chances on its own, so one light can end up broken, flickering
    // and off together.
    for (int i = 0; i < BreakableLights.Count; i++) {
        if (LevelGenManager.Random.NextDouble() < ChanceLightBreak) {
            BreakableLights[i].Break();
        }
        if (LevelGenManager.Random.NextDouble() < ChanceFlickering) {
            BreakableLights[i].SetFlicker();
        }
        if (LevelGenManager.Random.NextDouble() < ChanceLightOff) {
            BreakableLights[i].SetOff();
        }
    }
}

#region Validators

/// <summary>
/// Registers and returns only the first scene room of a class other than E that is not yet stored;
/// null once every such room is already stored.
/// </summary>
protected virtual LevelNode1 FindAndStoreAndReturnNewLevelNode() {
    LevelNode1[] l = FindObjectsOfType<LevelNode1>();
    foreach (LevelNode1 i in l) {
        if (!NonPlacedNodes.Contains(i)) {
            if (i.nodeClass != LevelNode1.NodeClass.E) {
                NonPlacedNodes.Add(i);

                LevelGenManager.TheLevelGenManager.RecordLevelUseID(sceneIndex, i.name, i.nodeClass);

                //If the doorway's parent has the size factor, we need to set it up so that collision logic works.
                DoorWay1[] d = i.GetComponentsInChildren<DoorWay1>();
                foreach (DoorWay1 door in d)
                {
                    // The parent name sets the doorway size; when it holds both "8x" and "20x",
                    // the 20 check wins because it runs second.
                    if (door.transform.parent.name.Contains("8x"))
                    {
                        door.Dimension = Vector2.one * 8f;
                    }
                    if (door.transform.parent.name.Contains("20x"))
                    {
                        door.Dimension = Vector2.one * 20f;
                    }
                }
                return i;
            }
        }
    }
    return null;
}

/// <summary>
/// Unlike FindAndStoreAndReturnNewLevelNode, this checks against placed rooms, so a room already in
/// NonPlacedNodes can be added there a second time.
/// </summary>
protected virtual LevelNode1 FindNewLevelNodeAfterLevelGen() {
    LevelNode1[] l = FindObjectsOfType<LevelNode1>();
    foreach (LevelNode1 i in l) {
        if (!CurrentlyPlacedNodes.Contains(i)) {
            if (i.nodeClass != LevelNode1.NodeClass.E) {

                NonPlacedNodes.Add(i);
                LevelGenManager.TheLevelGenManager.RecordLevelUseID(sceneIndex, i.name, i.nodeClass);

                //If the doorway's parent has the size factor, we need to set it up so that collision logic works.
                DoorWay1[] d = i.GetComponentsInChildren<DoorWay1>();
                foreach (DoorWay1 door in d) {
                    if (door.transform.parent.name.Contains("8x")) {
                        door.Dimension = Vector2.one * 8f;
                    }
                    if (door.transform.parent.name.Contains("20x")) {
                        door.Dimension = Vector2.one * 20f;
                    }
                }
                return i;
            }
        }
    }
    return null;
}

public virtual LevelNode1 GetNewRoomAfterLevelGen() {
    return FindNewLevelNodeAfterLevelGen();
}

#endregion

#region Node/DoorWay Validation and Manipulation

protected void BuildDoorMap(LevelNode1[] nodes)
{
    DoorMap = new Dictionary<string, List<DoorWay1>>();
    foreach (LevelNode1 n in nodes) {
        foreach (DoorWay1 d in n.readonlyDoors) {
            if (!DoorMap.ContainsKey(d.DoorID)) {
                List<DoorWay1>
                    doors = new List<DoorWay1>();
                doors.Add(d);
                DoorMap.Add(d.DoorID, doors);
            }
            else {
                DoorMap[d.DoorID].Add(d);
            }
        }
    }
}

/// <summary>
/// Valid indices run from roomIndexStart to roomIndexStart + TotalRooms - 1, leaving out the start
/// and end rooms; with roomIndexStart 2 and TotalRooms 4 that is 2 to 5.
/// </summary>
protected virtual void BuildValidNodeList() {
    for (int i = roomIndexStart; i < roomIndexStart + TotalRooms; i++) {
        if (i != startingNode && i != endingNode) {
            // A null Skip adds no range rooms, additions or bonus rooms at all.
            if (Skip != null &&
                 !Skip.Contains(i)) {
                ValidNodes.Add(i);
            }
        }
    }
    if (singleLevelAdditions != null) {
        for (int i = 0; i < singleLevelAdditions.Length; i++) {
            if (Skip == null ||
                 Skip.Contains(singleLevelAdditions[i])) {
                continue;
            }
            ValidNodes.Add(singleLevelAdditions[i]);
        }
    }
    if (BonusRange != null) {
        for (int i = 0; i < BonusRange.Length; i++) {
            if (Skip == null ||
                 Skip.Contains(BonusRange[i])) {
                continue;
            }
            ValidNodes.Add(BonusRange[i]);
        }
    }
    // With FirstPassCount 5, SecondPassCount 3 and three bonus entries, AdjustValidNodes is asked
    // for 11.
    int addedBonus = BonusRange == null ? 0 : BonusRange.Length;
    ValidNodes = LevelGenManager.TheLevelGenManager.AdjustValidNodes(ValidNodes,
        FirstPassCount + SecondPassCount + addedBonus);
}

protected void BuildNodeMap(LevelNode1[] nodes)
{
    NodeMap = new Dictionary<string, List<LevelNode1>>();
    foreach (LevelNode1 n in nodes) {
        string name = n.name;

        if (!NodeMap.ContainsKey(name)) {
            List<LevelNode1>
                nodesForMap = new List<LevelNode1>();
            nodesForMap.Add(n);
            NodeMap.Add(name, nodesForMap);
        }
        else {
            NodeMap[name].Add(n);
        }
    }
}

protected DoorWay1 GetUseableNodeFromMap(string doorname)
{
    if (DoorMap == null) {
        return null;
    }
    if (DoorMap.ContainsKey(doorname)) {
        List<DoorWay1>
            d = DoorMap[doorname];
        // First() throws when every doorway under this ID is attached.
        return d.Where(dw => dw.attached == false).First();
    }
    return null;
}

protected LevelNode1 GetUnusedNodeFromMap(string nodename)
{
    if (NodeMap == null) {
        return null;
    }
    if (NodeMap.ContainsKey(nodename)) {
        List<LevelNode1>
            n = NodeMap[nodename];
        // First() throws when every room with this name is connected.
        return n.Where(node => node.isConnected == false).First();
    }
    return null;
}

/// <summary>
/// Tries door sizes from widest to narrowest, pairing free doorways at random until one snap
/// succeeds; only node1's doorway gets recorded as connected.
/// </summary>
protected virtual bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1>
    RelevantRoomsForCollision = null)
{
    List<DoorWay1> doors1 = node1.readonlyDoors.ToList();
    List<DoorWay1> doors2 = node2.readonlyDoors.ToList();
    // One doorway per distinct size acts as that size's key.
    List<DoorWay1> groupedDw1 = doors1.GroupBy(n => n.Dimension).Select(n => n.First()).ToList();
    groupedDw1 = groupedDw1.OrderByDescending(d => d.Dimension.x).ToList();

    foreach (DoorWay1 Dimension in groupedDw1) {
        List<DoorWay1>
            grp1 = doors1.Where(d => d.Dimension == Dimension.Dimension && d.attached == false).ToList();

        List<DoorWay1>
            grp2 = doors2.Where(d => d.Dimension == Dimension.Dimension && d.attached == false).ToList();

        if (grp1.Count < 1 || grp2.Count < 1) {
            continue;
        }

        // Copied once per size; after every doorway in grp1 has failed against it, the copy is
        // empty and later grp1 picks try nothing.
        List<DoorWay1> doors2Clone = new List<DoorWay1>(grp2);

        while (grp1.Count > 0) {
            DoorWay1 newPermutation1 = grp1[LevelGenManager.Random.Next(0, grp1.Count)];

            while (doors2Clone.Count > 0) {
                DoorWay1 newPermutation2 = doors2Clone[LevelGenManager.Random.Next(0, doors2Clone.Count)];

                //Nullref fix
                if (RelevantRoomsForCollision == null) RelevantRoomsForCollision = PlacedNodes[0];

                if (node1.SnapToMyDoor(newPermutation1, node2, newPermutation2, RelevantRoomsForCollision.ToArray(), true)) {
                    connectedDoorWays.Add(newPermutation1);
                    return true;
                }
                doors2Clone.Remove(newPermutation2);
            }
            grp1.Remove(newPermutation1);
        }
    }
    return false;
}

protected bool CanConnect(LevelNode1 room1, LevelNode1 room2)
{
    return true;
}

#endregion

#region Generation

public int MinNumOfNodes = 1;
// Room prefabs that are built straight onto a doorway (DoorWay1.LevelNodeInstanceFabric).
public List<GameObject> VendorNodes = new List<GameObject>();
public List<GameObject> EndNodes = new List<GameObject>();
// The closing keypad door's room (the "Closed" room of the key-card generators), once placed.
public LevelNode1 ClosingKeyNode { get { return PlacedRooms.FirstOrDefault(n => n.name.Contains("Closed")); } }
// How many rooms the random placers (Pizza) lay.
public int RoomMin = 1, RoomMax = 1;
// The start and end rooms of the scenes loaded for this level; null again once unloaded.
protected LevelNode1 loadedStart, loadedEnd;

/// <summary>
/// The manager's geometry step for every generator: the level's rooms are loaded, then the
/// generator (its own Internal_GenerateLevelGEO) lays them.
/// </summary>
public IEnumerator GenerateLevelGEO()
{
    yield return LoadRooms();
    yield return Internal_GenerateLevelGEO();
}

/// <summary>
/// The generation of the plain generators, on the rooms GenerateLevelGEO loaded: lays a main branch
/// of FirstPassCount rooms from the start room to the end room and a side branch of
/// SecondPassCount rooms, retrying from a clean layout when a pass fails.
/// </summary>
public virtual IEnumerator Internal_GenerateLevelGEO()
{
    yield return new YieldInstruction();
    if (StartNode == null)
    {
        Debug.LogError("No start room in scene " + startingNode);
        yield break;
    }
    LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration = 0;
    while (!GenerateRandomLevelNode() || !SpecialPlaceNodes())
    {
        LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration++;
        if (LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration > 50)
        {
            Strafe_Utils.RestartLevel();
            yield break;
        }
        yield return new YieldInstruction();
    }
    ChangeNonPlaceNodesList();
    SpecialConnect();
    // Rooms that found no place are taken out of the level, as their scenes would be unloaded.
    foreach (LevelNode1 unused in NonPlacedNodes)
    {
        if (unused != null) unused.gameObject.SetActive(false);
    }
    foreach (LevelNode1 placed in PlacedRooms)
    {
        placed.FinalizePlacement();
        yield return new YieldInstruction();
    }
}

/// <summary>
/// Loads the start, end and candidate room scenes one at a time and stores their rooms as not yet
/// placed; once loaded, later passes take the same start and end rooms again. The generator then
/// starts from a clean layout (Restart): every room unplaced, one empty branch.
/// </summary>
protected IEnumerator LoadRooms()
{
    if (loadedStart == null)
    {
        if (TotalRooms > 0) BuildValidNodeList();   // the boss generator has no rooms beyond its start and end
        // Of the rooms left standing from an earlier level, one of the start scene's is the start; else one standing alone
        // (the exit the player took let it go, as the canyon's exit area, and the level is built around it, its start
        // scene not loaded: a start room drawn among the rooms of the canyon blockade could join nowhere). One still
        // joined to the way the player left by (the cave's station, its track laid on) is not: the start scene's is.
        LevelNode1[] standing = FindObjectsOfType<LevelNode1>();
        LevelNode1 kept = standing.FirstOrDefault(n => n.gameObject.scene.buildIndex == startingNode)
            ?? standing.FirstOrDefault(n => n.transform.parent == null && n.nodeClass == LevelNode1.NodeClass.A && !n.readonlyDoors.Any(d => d != null && d.attached));
        List<int> scenes = new List<int>();
        if (kept != null && kept.gameObject.scene.buildIndex != startingNode)
        {
            StartNode = kept;   // built around the room left standing: no start room of its own; stored under its own scene
            sceneIndex = kept.gameObject.scene.buildIndex;
            FindAndStoreAndReturnNewLevelNode();
        }
        else scenes.Add(startingNode);
        if (endingNode != startingNode) scenes.Add(endingNode);
        scenes.AddRange(ValidNodes.Distinct().Where(i => !scenes.Contains(i)));
        foreach (int index in scenes)
        {
            sceneIndex = index;
            AO = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(index, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            while (AO != null && !AO.isDone)
            {
                yield return new YieldInstruction();
            }
            AO = null;
            LevelNode1 node;
            while ((node = FindAndStoreAndReturnNewLevelNode()) != null)
            {
                node.indexSelf();
                if (index == startingNode && StartNode == null && (kept != null || node.gameObject.scene.buildIndex == index)) StartNode = kept ?? node;
                else if (index == endingNode && EndNode == null && node != StartNode) EndNode = node;
            }
        }
        loadedStart = StartNode;
        loadedEnd = EndNode;
        trueStartingNode = startingNode;
        LevelNode1[] loaded = FindObjectsOfType<LevelNode1>();
        BuildNodeMap(loaded);
        BuildDoorMap(loaded);
    }
    else
    {
        StartNode = loadedStart;
        EndNode = loadedEnd;
    }
    Restart();
}

/// <summary>
/// Lays the main branch from a clean layout: start room, FirstPassCount rooms in a chain, then
/// the end room on the last one. False when the chain or the end room can't be placed.
/// </summary>
protected virtual bool GenerateRandomLevelNode()
{
    Restart();
    NonPlacedNodes.Remove(StartNode);
    NonPlacedNodes.Remove(EndNode);
    PlacedNodes[0].Add(StartNode);
    NumPlaced = 1;
    if (PlaceNodes(0, true) < Mathf.Min(FirstPassCount, MinNumOfNodes))
    {
        return false;
    }
    if (EndNode != null)
    {
        if (!TryExhuastAllPermutations(PlacedNodes[0].Last(), EndNode, PlacedRooms))
        {
            return false;
        }
        PlacedNodes[0].Add(EndNode);
        NumPlaced++;
    }
    return PlacedNodes[0].Count >= MinNumOfNodes;
}

/// <summary>
/// Grows one side branch of SecondPassCount rooms off a main-branch room between the start and
/// end rooms, once a layout; false when the branch can't be grown that deep while rooms are left.
/// A level without side rooms asked for always succeeds.
/// </summary>
protected virtual bool SpecialPlaceNodes()
{
    if (SecondPassCount <= 0 || NonPlacedNodes.Count == 0 || PlacedNodes.Count > 1 && PlacedNodes[1].Count > 0)
    {
        return true;
    }
    while (PlacedNodes.Count < 2) PlacedNodes.Add(new List<LevelNode1>());
    return PlaceNodes(1, true) == SecondPassCount || NonPlacedNodes.Count == 0;
}

/// <summary>
/// Places rooms into branch <paramref name="branch"/>: FirstPassCount for the main branch,
/// SecondPassCount for the others. An empty branch roots on a free doorway of another branch's
/// room; chained rooms attach to the branch's last room, the others to any of its rooms.
/// A chain off the main path goes one list deeper per room: PlacedNodes[d] holds the side rooms
/// d doors away from the main path, as the key-card generators read them by depth.
/// Returns how many rooms it placed.
/// </summary>
protected virtual int PlaceNodes(int branch, bool chain)
{
    while (PlacedNodes.Count <= branch) PlacedNodes.Add(new List<LevelNode1>());
    List<LevelNode1> list = PlacedNodes[branch];
    LevelNode1 tip = list.LastOrDefault();
    int depth = tip == null ? branch - 1 : branch;
    int wanted = branch == 0 ? FirstPassCount : SecondPassCount;
    int placed = 0;
    while (placed < wanted && NonPlacedNodes.Count > 0)
    {
        List<LevelNode1> anchors;
        if (tip == null)
        {
            anchors = PlacedRooms.Where(n => n != StartNode && n != EndNode && n.HasAnyUnAttachedandEnabledDoorWays()).ToList();
        }
        else if (chain)
        {
            anchors = new List<LevelNode1> { tip };
        }
        else
        {
            anchors = list.Where(n => n.HasAnyUnAttachedandEnabledDoorWays()).ToList();
        }
        if (anchors.Count == 0)
        {
            break;
        }
        LevelNode1 anchor = anchors[LevelGenManager.Random.Next(0, anchors.Count)];
        List<LevelNode1> candidates = new List<LevelNode1>(NonPlacedNodes);
        LevelNode1 fitted = null;
        while (candidates.Count > 0 && fitted == null)
        {
            LevelNode1 candidate = candidates[LevelGenManager.Random.Next(0, candidates.Count)];
            candidates.Remove(candidate);
            if (CanConnect(anchor, candidate) && TryExhuastAllPermutations(anchor, candidate, PlacedRooms))
            {
                fitted = candidate;
            }
        }
        if (fitted == null)
        {
            break;
        }
        NonPlacedNodes.Remove(fitted);
        depth = chain && branch > 0 ? depth + 1 : branch;
        while (PlacedNodes.Count <= depth) PlacedNodes.Add(new List<LevelNode1>());
        Place(PlacedNodes[depth], fitted);
        tip = fitted;
        NumPlaced++;
        placed++;
    }
    return placed;
}

/// <summary>
/// Adds a placed room to its branch; the level's start room, drawn among the others (Icarus Two lays every room of its
/// scene from the grid's top room), goes first on the main branch, as the layout's first room is the start room.
/// </summary>
void Place(List<LevelNode1> branch, LevelNode1 node)
{
    if (node == StartNode) PlacedNodes[0].Insert(0, node); else branch.Add(node);
}

/// <summary>
/// Keeps in the unplaced pool only rooms that no branch holds.
/// </summary>
protected virtual void ChangeNonPlaceNodesList()
{
    List<LevelNode1> placed = CurrentlyPlacedNodes;
    NonPlacedNodes = NonPlacedNodes.Where(n => n != null && !placed.Contains(n)).ToList();
}

/// <summary>
/// Joins free doorways of placed rooms that ended up on the same spot, same size and facing each
/// other, so loops in the layout open up.
/// </summary>
protected virtual void SpecialConnect()
{
    List<DoorWay1> free = PlacedRooms.SelectMany(n => n.readonlyDoors).Where(d => d != null && !d.attached && d.enabled).ToList();
    for (int i = 0; i < free.Count; i++)
    {
        for (int j = i + 1; j < free.Count; j++)
        {
            DoorWay1 a = free[i], b = free[j];
            if (a.attached || b.attached || a.myLevelNode == b.myLevelNode || a.Dimension != b.Dimension) continue;
            if (Vector3.Distance(a.transform.position, b.transform.position) > 0.5f) continue;
            if (Vector3.Dot(a.transform.forward, b.transform.forward) > -0.9f) continue;
            if (a.attachTo(b))
            {
                connectedDoorWays.Add(a);
            }
        }
    }
}

/// <summary>
/// Snaps <paramref name="node"/> onto a free, enabled doorway of <paramref name="target"/> (or of
/// any placed room when target is null) and adds it to the last stage, a target not yet placed to
/// the first; null when it fits nowhere.
/// </summary>
protected virtual LevelNode1 DragNewNodeOntoOpenDoor(LevelNode1 node, LevelNode1 target)
{
    return DragNewNodeOntoDoor(node, target, false);
}

/// <summary>
/// As DragNewNodeOntoOpenDoor, but onto a locked doorway of the target room first.
/// </summary>
protected virtual LevelNode1 DragNewNodeOntoClosedDoor(LevelNode1 node, LevelNode1 target)
{
    return DragNewNodeOntoDoor(node, target, true);
}

protected LevelNode1 DragNewNodeOntoDoor(LevelNode1 node, LevelNode1 target, bool locked)
{
    if (node == null) return null;
    if (PlacedNodes.Count == 0) PlacedNodes.Add(new List<LevelNode1>());
    if (!node.isIndexed) node.indexSelf();
    List<LevelNode1> anchors = target != null ? new List<LevelNode1> { target } : PlacedRooms;
    if (PlacedNodes.All(b => b.Count == 0) && target == null)
    {
        PlacedNodes.Last().Add(node);
        NonPlacedNodes.Remove(node);
        return node;
    }
    foreach (LevelNode1 anchor in anchors.OrderBy(a => LevelGenManager.Random.Next()))
    {
        if (!anchor.isIndexed) anchor.indexSelf();
        foreach (DoorWay1 door in anchor.readonlyDoors.Where(d => !d.attached && d.enabled && d.Locked == locked))
        {
            DoorWay1 mine = node.readonlyDoors.FirstOrDefault(d => !d.attached && d.Dimension == door.Dimension);
            if (mine != null && anchor.SnapToMyDoor(door, node, mine, PlacedRooms.ToArray(), true))
            {
                connectedDoorWays.Add(door);
                if (!PlacedNodes.Any(b => b.Contains(anchor))) PlacedNodes[0].Add(anchor);
                NonPlacedNodes.Remove(anchor);
                PlacedNodes.Last().Add(node);
                NonPlacedNodes.Remove(node);
                return node;
            }
        }
    }
    return locked ? DragNewNodeOntoDoor(node, target, false) : null;
}

/// <summary>
/// Takes the closing key room off the layout and back into the unplaced pool, to be placed again.
/// </summary>
protected virtual void RebuildClosingKey()
{
    LevelNode1 key = ClosingKeyNode;
    if (key == null) return;
    key.DetachFromAll();
    foreach (List<LevelNode1> branch in PlacedNodes) branch.Remove(key);
    NonPlacedNodes.Add(key);
}

/// <summary>
/// One pass filling free doorways of the placed rooms with unplaced rooms, into a new stage (an
/// empty last stage is reused), trying <paramref name="attemptsForHoles"/>(number of holes) times.
/// True once no hole or no unplaced room is left, the last stage then empty, or once 100 passes in a row placed no room:
/// the rooms left fit no hole, and are taken out of the level as the base placement takes out its unused rooms.
/// </summary>
protected virtual bool FillHoles(System.Func<int, int> attemptsForHoles)
{
    if (PlacedNodes.Count == 0 || PlacedNodes.Last().Count > 0) PlacedNodes.Add(new List<LevelNode1>());
    List<DoorWay1> holes = PlacedRooms.SelectMany(n => n.readonlyDoors).Where(d => !d.attached && d.enabled && !d.Locked).ToList();
    if (holes.Count == 0 || NonPlacedNodes.Count == 0) { fruitlessHoleFills = 0; return true; }
    int attempts = attemptsForHoles(holes.Count), unplaced = NonPlacedNodes.Count;
    for (int i = 0; i < attempts && holes.Count > 0 && NonPlacedNodes.Count > 0; i++)
    {
        DoorWay1 hole = holes[LevelGenManager.Random.Next(0, holes.Count)];
        LevelNode1 candidate = NonPlacedNodes[LevelGenManager.Random.Next(0, NonPlacedNodes.Count)];
        if (TryExhuastAllPermutations(hole.myLevelNode, candidate, PlacedRooms))
        {
            NonPlacedNodes.Remove(candidate);
            Place(PlacedNodes.Last(), candidate);
        }
        holes = holes.Where(d => !d.attached).ToList();
    }
    fruitlessHoleFills = NonPlacedNodes.Count < unplaced ? 0 : fruitlessHoleFills + 1;
    if (fruitlessHoleFills < 100) return false;
    foreach (LevelNode1 unused in NonPlacedNodes) if (unused != null) unused.gameObject.SetActive(false);
    NonPlacedNodes.Clear();
    fruitlessHoleFills = 0;
    return true;
}
int fruitlessHoleFills;   // FillHoles passes in a row that placed no room

/// <summary>
/// Makes the generator start from a clean layout on its next pass.
/// </summary>
protected virtual void StartOver()
{
    Restart();
    NonPlacedNodes.Remove(StartNode);
    if (StartNode != null && PlacedNodes.Count > 0 && !PlacedNodes[0].Contains(StartNode))
    {
        PlacedNodes[0].Add(StartNode);
    }
}

/// <summary>
/// Gives up on this generation and builds the level again from the start.
/// </summary>
protected virtual void RestartImmediate()
{
    LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration++;
    Strafe_Utils.RestartLevel();
}

/// <summary>
/// Seals the tower room: its free, enabled doorways are locked so no room is built onto them, one
/// per frame; the rooms of interest (the main path but the tower's neighbours) stay aggroable.
/// </summary>
protected virtual IEnumerator MakeLaserTower(LevelNode1 room, List<LevelNode1> nodesOfInterest)
{
    if (room == null) yield break;
    foreach (DoorWay1 door in room.readonlyDoors.Where(d => !d.attached && d.enabled).ToList())
    {
        door.Locked = true;
        yield return new YieldInstruction();
    }
    UnAggroableNodes.RemoveAll(n => nodesOfInterest.Contains(n));
}

/// <summary>
/// Joins the blood-map UVs of a room with those of the room placed before it, so a stain that
/// crosses their shared doorway lands on both meshes; yields once per mesh.
/// </summary>
public virtual IEnumerator StitchUVsWithLastMesh(LevelNode1 node)
{
    if (node == null) yield break;
    foreach (BloodMapUVHelper helper in node.GetComponentsInChildren<BloodMapUVHelper>())
    {
        helper.InitializeVertices();
        yield return new YieldInstruction();
    }
}

#endregion

#region Restart

/// <summary>
/// Detaches every room except class E and leaves one empty branch ready for placement to start
/// again.
/// </summary>
protected virtual void Restart() {

    LevelNode1[] levelNodes = FindObjectsOfType<LevelNode1>();
    for (int i = 0; i < levelNodes.Length; i++) {
        LevelNode1 node = levelNodes[i];
        if (node.nodeClass == LevelNode1.NodeClass.E) continue;

        node.DetachFromAll();
    }
    PlacedNodes = new List<List<LevelNode1>>();
    PlacedNodes.Add(new List<LevelNode1>());
    NonPlacedNodes.Clear();
    NonPlacedNodes.AddRange(levelNodes.ToList().Where(s => s.nodeClass != LevelNode1.NodeClass.E).ToList());
    connectedDoorWays.Clear();
}

#endregion
#endregion
}
