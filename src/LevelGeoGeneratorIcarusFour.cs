/*
 * Generates a level whose PlacedNodes has three levels and adds two key-card branches on top of
 * the base placement. After the special placement and connection steps, it draws a branch level
 * for each key from the configured ranges, then puts a blocker door and its key on the first free
 * "DoorWay" doorway found from level 0 up to that level. The whole level, spawned doors and keys
 * included, is then lowered, and a vendor room with yellow-key blockers becomes the end room.
 * DoLightPicks gives every gathered light at least one random light state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public class LevelGeoGeneratorIcarusFour : LevelGeoGenerator
{
    public int
        MerchantIndex;


    public int
    secondBranchDist;
    public int
        thirdBranchDist;
    protected LevelNode1 Merchant;

    /// <summary>
    /// Depth ranges for the two branch searches; integer Random.Range excludes its maximum, so Min
    /// 3 and Max 5 draw 3 or 4.
    /// </summary>
    public int MinDistanceForSecondBranch;
    public int MaxDistanceForSecondBranch;
    public int MinDistanceForThirdBranch;
    public int MaxDistanceForThirdBranch;

    /// <summary>
    /// Rooms found by the branch searches; each search loop below runs only while its field is
    /// null.
    /// </summary>
    protected LevelNode1 StartCardBranch;
    protected LevelNode1 StartCardBranch2;

    public GameObject DOORBLOCKER;
    public GameObject KeyCard;
    public GameObject DOORBLOCKER2;
    public GameObject KeyCard2;
    private int doorColor;
    private int doorColor2;

    /// <summary>
    /// The three path levels and the Merchant, once set.
    /// </summary>
    public override List<LevelNode1> CurrentlyPlacedNodes
    {
        get
        {
            List<LevelNode1> temp = new List<LevelNode1>();
            temp.AddRange(PlacedNodes[0]);
            temp.AddRange(PlacedNodes[1]);
            temp.AddRange(PlacedNodes[2]);
            if (Merchant != null) temp.Add(Merchant);   // never set here: a null room broke the blood map and weapon room steps
            return temp;
        }
    }

    public override IEnumerator Internal_GenerateLevelGEO()
    {
        LevelNode1 ln;
        IEnumerator basePlacement = base.Internal_GenerateLevelGEO(); // the base placement this builds on (on the rooms GenerateLevelGEO loaded): lays the start
        while (basePlacement.MoveNext()) yield return basePlacement.Current;
        // If the base pass left fewer than MinNumOfNodes rooms on the main path, Restart clears
        // everything and GenerateRandomLevelNode runs once more.
        if (PlacedNodes[0].Count < MinNumOfNodes)
        {
            Restart();
            GenerateRandomLevelNode();
        }
        SpecialPlaceNodes();
        yield return null;
        ChangeNonPlaceNodesList();
        SpecialConnect();

        int indexOfKeyCardotherBranch = 0;
        int indexOfKeyCardotherBranch2 = 0;
        int doorColor = UnityEngine.Random.Range(0, 3);
        int doorColor2 = UnityEngine.Random.Range(0, 3);
        
        // Draws a depth, then walks levels from it down to 1 and takes the first room holding both
        // an unattached and an unconnected enabled doorway, drawing again until one is found. Only
        // the level index is used afterwards, as the upper bound of the key-card search.
        while (StartCardBranch == null)
        {
            secondBranchDist = UnityEngine.Random.Range(MinDistanceForSecondBranch, MaxDistanceForSecondBranch);
            bool skip = false;

            for (int node = secondBranchDist; node >= 1 && skip == false; node--)
            {
                for (int ln2 = 0; ln2 < PlacedNodes[node].Count; ln2++)
                {
                    LevelNode1 s = PlacedNodes[node][ln2];
                    if (s.HasAnyUnAttachedandEnabledDoorWays() && s.HasAnyUnConnectedandEnabledDoorWays())
                    {
                        StartCardBranch = s;
                        indexOfKeyCardotherBranch = node;
                        skip = true;
                        break;
                    }
                }
            }
        }

        secondBranchDist = UnityEngine.Random.Range(MinDistanceForSecondBranch, MaxDistanceForSecondBranch);
        while (StartCardBranch2 == null)
        {
            // Same search for the second branch, drawing from the third-branch range.
            thirdBranchDist = UnityEngine.Random.Range(MinDistanceForThirdBranch, MaxDistanceForThirdBranch);
            bool skip = false;

            for (int node = thirdBranchDist; node >= 1 && skip == false; node--)
            {
                for (int ln2 = 0; ln2 < PlacedNodes[node].Count; ln2++)
                {
                    LevelNode1 s = PlacedNodes[node][ln2];
                    if (s.HasAnyUnAttachedandEnabledDoorWays() && s.HasAnyUnConnectedandEnabledDoorWays())
                    {
                        StartCardBranch2 = s;
                        indexOfKeyCardotherBranch2 = node;
                        skip = true;
                        break;
                    }
                }
            }
        }




        bool foundBreakpoint = false;
        bool foundBreakpoint2 = false;
        List<GameObject> doorsAndKeys = new List<GameObject>();
        int lastInd = -1;
        int lastInd2 = -1;

        // The first blocker goes on the first doorway, scanning levels 0 up to the branch level
        // and each room's doors in order, that is free, enabled and has DoorID "DoorWay". It is
        // placed 15 up and 10 out along the doorway's facing, with its key 5 above the room's
        // origin.
        while (!foundBreakpoint)
        {
            for (int i = lastInd + 1; i <= indexOfKeyCardotherBranch; i++)
            {

                for (int ind = 0; ind < PlacedNodes[i].Count; ind++)
                {
                    if (PlacedNodes[i][ind].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        for (int ds = 0; ds < PlacedNodes[i][ind].readonlyDoors.Count; ds++)
                        {
                            DoorWay1 dww = PlacedNodes[i][ind].readonlyDoors[ds];
                            if ((dww.attachedTo == null && dww.enabled) && dww.DoorID == "DoorWay")
                            {
                                GameObject door = Instantiate(DOORBLOCKER, (dww.transform.position + new Vector3(0, 15, 0)) + (dww.transform.forward * 10), DOORBLOCKER.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 0;
                                GameObject key = Instantiate(KeyCard, PlacedNodes[i][ind].transform.position + (new Vector3(0, 5, 0)), KeyCard.transform.rotation);
                                key.GetComponentInChildren<KeyCard>().Color = 0;
                                doorsAndKeys.Add(door);
                                doorsAndKeys.Add(key);

                                // The LockedDoor on the blocker's first child is set to require
                                // the name of the key's first child, so both prefabs must keep
                                // that child order.
                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>().cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = key.transform.GetChild(0).gameObject.name;


                                // Setting the flag ends all three loops through the breaks below.
                                foundBreakpoint = true;
                                break;
                            }

                        }

                    }
                    if (foundBreakpoint == true)
                    {
                        break;
                    }
                }
                if (foundBreakpoint == true)
                {
                    break;
                }
            }
            // A full scan from level 0 that finds nothing ends the search. Otherwise the search
            // start moves one level deeper each pass, wrapping back to -1 just before the branch level.
            if (!foundBreakpoint && lastInd == -1)
            {
                break;
            }
            if (!foundBreakpoint && lastInd + 1 <= indexOfKeyCardotherBranch - 1)
            {
                lastInd++;
            }
            if (!foundBreakpoint && lastInd + 1 == indexOfKeyCardotherBranch)
            {
                lastInd = -1;
            }
        }
        // The second key search mirrors the first up to the second branch level, using
        // DOORBLOCKER2, KeyCard2 and a DoorType and Color of 2.
        while (!foundBreakpoint2)
        {
            for (int i = lastInd2 + 1; i <= indexOfKeyCardotherBranch2; i++)
            {

                for (int ind = 0; ind < PlacedNodes[i].Count; ind++)
                {
                    if (PlacedNodes[i][ind].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        for (int ds = 0; ds < PlacedNodes[i][ind].readonlyDoors.Count; ds++)
                        {
                            DoorWay1 dww = PlacedNodes[i][ind].readonlyDoors[ds];
                            if (dww.attachedTo == null && dww.enabled && dww.DoorID == "DoorWay")
                            {
                                GameObject door = Instantiate(DOORBLOCKER2, (dww.transform.position + new Vector3(0, 15, 0)) + (dww.transform.forward * 10), DOORBLOCKER2.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 2;
                                // The second key sits 14 up for a room at an even index within its
                                // level and 4 out along the doorway's facing for an odd one, plus
                                // 5 up either way: index 0 gives 19 up, index 1 gives 4 out and 5
                                // up.
                                GameObject key = Instantiate(KeyCard2, PlacedNodes[i][ind].transform.position + (ind % 2 == 0 ? new Vector3(0, 14, 0) : dww.transform.forward * 4) + (new Vector3(0, 5, 0)), KeyCard2.transform.rotation);
                                key.GetComponentInChildren<KeyCard>().Color = 2;
                                doorsAndKeys.Add(door);
                                doorsAndKeys.Add(key);
                                // Draws a red line for 1000 seconds from just above the key spot
                                // to a point in front of the doorway, visible in the editor's
                                // Scene view.
                                UnityEngine.Debug.DrawLine(PlacedNodes[i][ind].transform.position + (ind % 2 == 0 ? new Vector3(0, 14, 0) : dww.transform.forward * 4) + (new Vector3(0, 8, 0)), (dww.transform.position + new Vector3(0, 8, 0)) + (dww.transform.forward * 6), new Color(1, 0, 0), 1000);

                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>().cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = key.transform.GetChild(0).gameObject.name;


                                foundBreakpoint2 = true;
                                break;
                            }

                        }

                    }
                    if (foundBreakpoint2)
                    {
                        break;
                    }
                }
                if (foundBreakpoint2 == true)
                {
                    break;
                }
            }
            if (!foundBreakpoint2 && lastInd2 == -1)
            {
                break;
            }
            if (!foundBreakpoint2 && lastInd2 + 1 <= indexOfKeyCardotherBranch2 - 1)
            {
                lastInd2++;
            }
            if (!foundBreakpoint2 && lastInd2 + 1 == indexOfKeyCardotherBranch2)
            {
                lastInd2 = -1;
            }
        }

        // The whole level is lowered by 20 units once the doors are in place, with the doors and
        // keys already spawned.
        foreach (LevelNode1 n in CurrentlyPlacedNodes)
        {
            n.transform.position -= Vector3.up * 20;
        }
        foreach (GameObject g in doorsAndKeys)
        {
            g.transform.position -= Vector3.up * 20;
        }

        bool validEnd = false;
        if (PlacedNodes[0].Count != 1)
        {
            // The last main-path room is retried while it has an unconnected enabled doorway; its
            // doors are scanned from the last back, and the first free enabled one is locked and
            // gets the vendor room 35 units out along its reversed facing. As this runs after the
            // lowering, the vendor room starts at the already lowered height.
            while (!validEnd && (ln = PlacedNodes[0].Last()).HasAnyUnConnectedandEnabledDoorWays())
            {
                for (int i = ln.readonlyDoors.Count - 1; i >= 0; i--)
                {
                    if (ln.readonlyDoors[i].attachedTo == null && ln.readonlyDoors[i].enabled)
                    {
                        ln.readonlyDoors[i].Locked = true;
                        var newNode = ln.readonlyDoors[i].LevelNodeInstanceFabric(VendorNodes[0]);
                        newNode.transform.position = ln.readonlyDoors[i].transform.position;
                        newNode.transform.forward = -ln.readonlyDoors[i].transform.forward;
                        newNode.transform.position += (newNode.transform.forward.normalized * 35);
                        newNode.transform.parent = ln.readonlyDoors[i].transform.parent;
                        // Every unattached doorway of the vendor room is locked and covered by a
                        // blocker that requires the key card named "YellowKeyCard".
                        foreach (var child in newNode.readonlyDoors)
                        {
                            if (child.attachedTo == null)
                            {
                                child.Locked = true;
                                
                                GameObject door = Instantiate(DOORBLOCKER, (child.transform.position + new Vector3(0, 15, 0)) + (child.transform.forward * 10), DOORBLOCKER.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 0;

                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>()
                                    .cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = "YellowKeyCard";
                            }
                        }
                        EndNode = (LevelNodePropable)newNode;
                        validEnd = true;
                        break;
                    }
                }
                // A room whose doors are all attached is dropped from the main path, making the
                // previous room the next candidate.
                if (ln.readonlyDoors.All(d => d.attachedTo != null))
                {
                    PlacedNodes[0].RemoveAt(PlacedNodes[0].IndexOf(ln));
                }
            }
        }

        yield return null;
    }

    protected override void DoLightPicks()
    {
        List<IBreakableLight> GatheredLights = new List<IBreakableLight>();
        AreaLightSwitch[] alss = GameObject.FindObjectsOfType<AreaLightSwitch>();
        BrokenLight[] bls = GameObject.FindObjectsOfType<BrokenLight>();
        for (int i = 0; i < alss.Length; i++)
        {
            GatheredLights.Add(alss[i]);
        }
        for (int i = 0; i < bls.Length; i++)
        {
            GatheredLights.Add(bls[i]);
        }

        // Break, flicker and off are rolled independently for each light, so one light can get
        // several; a light with no hit is turned off anyway. With chances 0.2, 0.3 and 0.1, the
        // no-hit case is 0.8 x 0.7 x 0.9 = 0.504, so SetOff runs for about 60% of lights.
        for (int i = 0; i < GatheredLights.Count; i++)
        {
            bool hasBreak = false;
            bool hasFlicker = false;
            bool hasOff = false;
            if (LevelGenManager.Random.NextDouble() < ChanceLightBreak)
            {
                GatheredLights[i].Break();
                hasBreak = true;
            }

            if (LevelGenManager.Random.NextDouble() < ChanceFlickering)
            {
                GatheredLights[i].SetFlicker();
                hasFlicker = true;
            }
            if (LevelGenManager.Random.NextDouble() < ChanceLightOff)
            {
                GatheredLights[i].SetOff();
                hasOff = true;
            }

            if (!hasBreak && !hasFlicker && !hasOff)
            {
                GatheredLights[i].SetOff();
            }
        }
    }

    protected override void Restart()
    {
        // Detaches every scene room, resets PlacedNodes to three empty levels and returns all
        // rooms to NonPlacedNodes.
        var lvlNodes = GameObject.FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < lvlNodes.Length; i++)
        {
            var ln = lvlNodes[i];
            ln.DetachFromAll();
        }
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        NonPlacedNodes.AddRange(lvlNodes);
        connectedDoorWays.Clear();
    }
}
