/*
 * On Start, this builds a fresh recast navmesh graph for the active A* pathfinder and appends it
 * as the last graph. If the last graph is already a RecastGraph, it is dropped first, so repeated
 * runs replace it instead of stacking graphs. The new graph covers this object plus its root's
 * BoxCollider, and it leaves out the locked-doors layer.
 */
using UnityEngine;
using Pathfinding;

public class PathfindOnStart : MonoBehaviour {
    void Start()
    {
        SetUpPathfinding();
    }

    private void SetUpPathfinding()
    {
        if (AstarPath.active == null)
        {
            Debug.LogError("There is no AstarPath active in this scene!");
            return;
        }
        
        // Shrinking the array by one and copying the leading entries discards only the final
        // graph.
        if (AstarPath.active.graphs[AstarPath.active.graphs.Length - 1].GetType() == typeof(RecastGraph))
        {
            //Destroy the last graph if it's a RecastGraph
            NavGraph[] newGraphs = new NavGraph[AstarPath.active.graphs.Length - 1];
            System.Array.Copy(AstarPath.active.graphs, newGraphs, newGraphs.Length);
            AstarPath.active.graphs = newGraphs;            
        }
        // The new array is one slot longer, so the new RecastGraph always ends up as the last
        // graph.
        NavGraph[] newNavGraphs = new NavGraph[AstarPath.active.graphs.Length + 1];
        System.Array.Copy(AstarPath.active.graphs, newNavGraphs, AstarPath.active.graphs.Length);
        newNavGraphs[newNavGraphs.Length - 1] = new RecastGraph();
        RecastGraph thisGraph = newNavGraphs[newNavGraphs.Length - 1] as RecastGraph;
        thisGraph.cellHeight = 0.5f;
        thisGraph.cellSize = 0.5f;
        thisGraph.useTiles = false;
        thisGraph.characterRadius = 0.7f;
        thisGraph.rasterizeMeshes = true;
        thisGraph.rasterizeColliders = false;
        thisGraph.rasterizeTerrain = false;
        thisGraph.mask = Strafe_Utils.AllLayersExcept( new int[] { LayerNumber.LockedDoors });
        AstarPath.active.graphs = newNavGraphs;
        
        // The bounds start as a 1x1x1 cube at this position and then grow to include the root
        // collider. For example, a position at the origin and a collider spanning x from 2 to 10
        // give x bounds of -0.5 to 10, with center 4.75 and size 10.5.
        Bounds bounds = new Bounds(transform.position, Vector3.one);
        bounds.Encapsulate(transform.root.GetComponent<BoxCollider>().bounds);
        thisGraph.forcedBoundsCenter = bounds.center;
        thisGraph.forcedBoundsSize = bounds.size;

        // Links the graph to the same AstarPath instance whose graphs array now holds it.
        thisGraph.active = AstarPath.active;
        
    }
}
