/*
 * Controls cave level generation: which nodes may be placed and reset, sign placement along door
 * paths, fuse placement and light animation. DoLightPicks records every light under a LevelNode1
 * root together with its base intensity and colour. Update then drives intensity and colour from a
 * sine phase, and FixedUpdate randomly jitters that phase. Restart detaches nodes and rebuilds
 * NonPlacedNodes, and FindAndStoreAndReturnNewLevelNode draws the next node using the same class
 * filters. In both, class F nodes and class G nodes other than FirstTrackPiece are never placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class LevelGeoGeneratorCave : LevelGeoGenerator
{
    [Tooltip("Index 0 will always be the first attached to levelend")]
    public int[] TrackPieces;
    public int SecurityRoomIndex;
    public int SecurityRoomDepth = 1;
    
    public GameObject FuseSpawnable;
    public GameObject trainSign;

    protected LevelNode1 SecurityRoom;
    protected LevelNode1 FirstTrackPiece;
    /// <summary>
    /// Phase is an angle in radians that Update advances by currentPhaseRate per second and wraps
    /// at 2π.
    /// </summary>
    protected float phase; 
    protected float currentPhaseRate;
    protected float test;

    /// <summary>
    /// Both values are recomputed every Update from phaseDivisor and phaseBase. With the defaults 2
    /// and -0.5, peak is 1/2-0.5 = 0 and valley is -1/2-0.5 = -1.
    /// </summary>
    public float PeakPercentage;
    public float ValleyPercentage;
    public float phaseFlicker;
    public float perLightPhaseFlicker;
    /// <summary>
    /// These three lists are parallel: index i in each describes the same light, and DoLightPicks
    /// fills them together.
    /// </summary>
    private List<Light> AllLevelLights = new List<Light>();
    private List<float> AllBaseIntensity = new List<float>();
    private List<Color> AllBaseColors = new List<Color>();
    public Vector3 colorBend;
    protected bool activeLights;
    public bool useBathroom;
    public int bathroomIndex;

    public bool usePhase = true;

    public float phaseRate = 1;
    public float phaseDivisor = 2;
    public float phaseBase = -0.5f;
    public float chanceforPhaseFlicker = .5f;
    public float phaseRateDrift = 2f;
    public float minPhaseRate = 1f;

    public bool UseFinalTrainPiece = true;
    public float bathroomChance = .05f;

    public virtual void Update()
    {
        phase += currentPhaseRate * Time.deltaTime;

        // A new rate is drawn only when the phase has completed a full cycle. C#'s % keeps the
        // sign, so a phase that FixedUpdate pushed below zero stays negative here.
        bool skipAhead = (phase / (2*Mathf.PI)>=1);
        phase = phase%(2 * Mathf.PI);
        if (skipAhead)
        {
            // Uniform in [phaseRate - phaseRateDrift/2, phaseRate + phaseRateDrift/2) before
            // clamping to minPhaseRate.
            currentPhaseRate = phaseRate + phaseRateDrift * UnityEngine.Random.value - phaseRateDrift / 2;
            // With the defaults (rate 1, drift 2), the draw falls in [0, 2), and any value under 1
            // is raised to minPhaseRate 1.
            currentPhaseRate = Mathf.Clamp(currentPhaseRate, minPhaseRate, float.MaxValue);
        }

        float a = Mathf.Sin(phase);
        float b = Mathf.Sin(Mathf.PI / 2);
        float c = Mathf.Sin(-Mathf.PI / 2);


        PeakPercentage = 1f * (b / phaseDivisor + phaseBase);
        ValleyPercentage = 1f * (c / phaseDivisor + phaseBase);

        for (int i = 0; i < AllLevelLights.Count; ++i)
        {
            Light l = AllLevelLights[i];
            if (l != null)
            {
                // Destroyed lights (Unity null) and lights without a parent are left untouched.
                if (l.transform.parent == null)
                    continue;

                if (!usePhase)
                {
                    l.intensity = AllBaseIntensity[i];
                }
                else
                {
                    // The multiplier sin(phase)/phaseDivisor+phaseBase moves between
                    // ValleyPercentage and PeakPercentage. A small random term within
                    // ±perLightPhaseFlicker/2, scaled by deltaTime, adds per-light flicker.
                    l.intensity = AllBaseIntensity[i] * (a / phaseDivisor + phaseBase) +
                        Time.deltaTime * (perLightPhaseFlicker * UnityEngine.Random.value - perLightPhaseFlicker / 2);

                    float x = a / phaseDivisor + phaseBase + Time.deltaTime * (perLightPhaseFlicker * UnityEngine.Random.value - perLightPhaseFlicker / 2);
                    
                    // The colour shift grows as the multiplier falls. With the defaults, x is 1 at
                    // the peak (0) and 2 at the valley (-1), and each channel adds colorBend times
                    // x, clamped to [0, 1].
                    x = 1f - x;
                    Color bc = AllBaseColors[i];
                    l.color = new Color(Mathf.Clamp01(bc.r + (colorBend.x * x)),
                        Mathf.Clamp01(bc.g + (colorBend.y * x)),
                        Mathf.Clamp01(bc.b + (colorBend.z * x)));
                }
            }
        }
    }

    public void FixedUpdate()
    {
        // With chanceforPhaseFlicker 0.5, the jitter applies on about half of the fixed steps.
        if (UnityEngine.Random.value < chanceforPhaseFlicker)
            return;
        phase += (phaseFlicker * UnityEngine.Random.value - phaseFlicker / 2) * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Walks each doorway on the BFS path from one node to another. It skips doorways in class B
    /// nodes and doorways whose own node or attached node is EndNode or SecurityRoom. It casts a
    /// sphere of radius 1 along the doorway's right, starting one unit above it, and places the
    /// sign half a unit past the hit, at doorway height, facing the doorway's forward.
    /// </summary>
    protected virtual void BuildSigns(LevelNode1 from, LevelNode1 to, GameObject signprefab, CaveSign.signType topSign, bool BottomIsOpposite)
    {
        
        foreach (DoorWay1 disp in BFS.getDoorPathTo(from, to))
        {

            if (disp.myLevelNode.nodeClass == LevelNode1.NodeClass.B)
                continue;

            if (disp.myLevelNode == EndNode || disp.myLevelNode == SecurityRoom)
                continue;
            if (disp.attachedTo.myLevelNode == EndNode || disp.attachedTo.myLevelNode == SecurityRoom)
                continue;
            
            GameObject go = (GameObject)Instantiate(signprefab);
            
            Ray ray = new Ray(disp.transform.position + Vector3.up, disp.transform.right);
            RaycastHit hit;
            
            // A sign is created before the cast and destroyed again when nothing is hit within
            // 15 units.
            if (Physics.SphereCast(ray, 1f, out hit, 15f))
            {
                
                go.transform.position = ray.GetPoint(hit.distance + .5f);
                go.transform.position = new Vector3(go.transform.position.x, disp.transform.position.y, go.transform.position.z);
                go.transform.rotation = Quaternion.LookRotation(disp.transform.forward, Vector3.up);

                CaveSign sign = go.GetComponent<CaveSign>();


                sign.SetSign(0, topSign, true);
                
                // A Generator top is turned 180° and gets a Train bottom. A Train top gets a
                // Generator bottom without turning. Other types get no bottom sign.
                if(BottomIsOpposite)
                {
                    if(topSign == CaveSign.signType.Generator)
                    {
                        go.transform.rotation *= Quaternion.AngleAxis(180f, Vector3.up);
                        sign.SetSign(1, CaveSign.signType.Train, false);
                    }

                    if (topSign == CaveSign.signType.Train)
                        sign.SetSign(1, CaveSign.signType.Generator, false);
                }
            }
            else
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Returns the first scene node not yet in NonPlacedNodes, adds it there and records its use.
    /// Class F nodes are always skipped. Class G nodes are skipped until both StartNode and EndNode
    /// are set, and again once FirstTrackPiece is set. Returns null when no node qualifies.
    /// </summary>
    protected override LevelNode1 FindAndStoreAndReturnNewLevelNode()
    {
        LevelNode1[] candidates = UnityEngine.Object.FindObjectsOfType<LevelNode1>();


        foreach (LevelNode1 node in candidates)
        {
            if (NonPlacedNodes.Contains(node)) continue;
            if (node.nodeClass == LevelNode1.NodeClass.F) continue;
            if ((StartNode == null || EndNode == null) && node.nodeClass == LevelNode1.NodeClass.G) continue;
                if (FirstTrackPiece != null && node.nodeClass == LevelNode1.NodeClass.G) continue;
                
                NonPlacedNodes.Add(node);
                LevelGenManager.TheLevelGenManager.RecordLevelUseID(sceneIndex,node.name,node.nodeClass);
                return node;
            
        }
        return null;
    }

    protected override void Restart()
    {

        LevelNode1[] allnodes = UnityEngine.Object.FindObjectsOfType<LevelNode1>();
        foreach (LevelNode1 currentNode in allnodes)
        {
            // Class F nodes, StartNode and class G nodes other than FirstTrackPiece keep their
            // attachments.
            if (currentNode.nodeClass == LevelNode1.NodeClass.F) continue;
            if (currentNode == StartNode) continue;
            if (currentNode.nodeClass == LevelNode1.NodeClass.G && currentNode != FirstTrackPiece) continue;
            
            currentNode.DetachFromAll();
        }

        // A single placement list is created, unlike the three-list variant.
        PlacedNodes = new List<System.Collections.Generic.List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();

        List<LevelNode1> deduct = new List<LevelNode1>();

        foreach (LevelNode1 currentNode in allnodes)
        {
            if ((currentNode.nodeClass == LevelNode1.NodeClass.G &&
                    currentNode != FirstTrackPiece) || currentNode.nodeClass == LevelNode1.NodeClass.F)
                deduct.Add(currentNode);
        }


        // NonPlacedNodes ends up holding every node except class F nodes and class G nodes other
        // than FirstTrackPiece. StartNode stays in it even though it was not detached.
        NonPlacedNodes.AddRange(allnodes);
        foreach (LevelNode1 d in deduct)
        {
            NonPlacedNodes.Remove(d);
        }
        connectedDoorWays.Clear();
    }

    /// <summary>
    /// Uses the first Spawner1 in the room whose ObjectToSpawn has a PowerUpCrate. It spawns the
    /// fuse at a random sector-0 spawn point, tipped -90° about X and turned 0–359 whole degrees
    /// about Z. Returns false when no such spawner exists.
    /// </summary>
    protected virtual bool PlaceFuse(LevelNode1 room)
    {
        Spawner1[] spa = room.GetComponentsInChildren<Spawner1>();
        for (int i = 0; i < spa.Length; ++i)
        {
            PowerUpCrate puc = spa[i].ObjectToSpawn.GetComponent<PowerUpCrate>();
            if (puc != null)
            {
                // Random.Next's upper bound is exclusive, so passing the count lets any entry of
                // the list be chosen.
                ValidSpawn spq = spa[i].spawnsBySector[0].myList
                    [LevelGenManager.Random.Next(0, spa[i].spawnsBySector[0].myList.Count)];
                Instantiate(FuseSpawnable, spq.GetPositionInRoom(), spq.GetRotationInRoom() 
                    * Quaternion.AngleAxis(-90f, Vector3.right) * 
                    Quaternion.AngleAxis(LevelGenManager.Random.Next(0,360), Vector3.forward));
                return true;
            }
        }
        return false;
    }

    protected override void DoLightPicks()
    {
        base.DoLightPicks();
        Light[] lights = UnityEngine.Object.FindObjectsOfType<Light>();
        for (int i = 0; i < lights.Length; ++i)
        {
            // Lights whose root has no LevelNode1 are left out of the flicker.
            if(lights[i].transform.root.GetComponent<LevelNode1>() == null)
            {
                continue;
            }
            AllLevelLights.Add(lights[i]);
            AllBaseIntensity.Add(lights[i].intensity);
            AllBaseColors.Add(lights[i].color);
        }
        // The animation starts at the base rate until the first full cycle draws a drifted one.
        currentPhaseRate = phaseRate;
        activeLights = true;
    }
}
