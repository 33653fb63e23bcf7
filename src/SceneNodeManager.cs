/*
 * A level builder whose room sources are objects already in the scene. loadSpawnPool makes one
 * rule per LevelNode found and clones sources looked up by name. destroyProblemNodes then removes
 * every LevelNode object that did not end up in nodes, the sources included. Start adds a recast
 * graph to the active A* setup, sized to cover the colliders of all LevelNodes, and allLoaded
 * reruns the base Awake on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;




    [Serializable]
   public class SceneNodeManager : LevelNodeManager {
	private LevelNode[] existingNodes;
	private List<GameObject> existingGo = new List<GameObject>();
    public  LuftSpawnManager spawner;
	public AstarPath path;
	public vp_FPController LuftMan;
	private bool b=false;
	public override void loadSpawnPool(string spwnPool){ //it doenst need to know about the resources folder!
		// The scene's LevelNodes are recorded before any copies are cloned below.
		existingNodes = (LevelNode[])FindObjectsOfType (typeof(LevelNode));
		foreach(LevelNode l in existingNodes){
			existingGo.Add(l.gameObject);
		}
		GameObject tmpGO = null;
		
		if(NodeRules.Count<1){
			loaded = FindObjectsOfType(typeof(LevelNode));
			for(int i = 0;i<loaded.Length;i++){
				string myName = "";
				myName = loaded[i].name;
				
				nodeSpawner n = new nodeSpawner(myName,0,50);
				NodeRules.Add(n);
			}
		}
		loaded =new UnityEngine.Object[0];
		if(Application.isPlaying){
			int relativeRateDenominator =0;
			relativeRateIndex = new List<int>();
			foreach(nodeSpawner s in NodeRules){ 
				relativeRateDenominator+=s.relativeRate;
				if(relativeRateIndex.Count ==0){
					relativeRateIndex.Add(s.relativeRate);
				}
				else if(s.relativeRate!=0){
					relativeRateIndex.Add(s.relativeRate + relativeRateIndex[relativeRateIndex.Count-1]);
				} 
				for(int i = 0; i< s.minSpawnRate;i++){ //based on rules instead of actual designer additions
					GameObject minSource = GameObject.Find(s.myName);
					// A source missing from the scene stops that rule's minimum copies but not the
					// other rules'.
					if(minSource==null){
						Debug.Log(s.myName+"     this is a problem!!!!!!!!!    RESET YOUR PLUGGED FOLDER!");
						break;
					}
					tmpGO = (GameObject)Instantiate(minSource);

					
					pb_Object[] pbObjects = tmpGO.GetComponentsInChildren<pb_Object>();
					foreach(pb_Object pb in pbObjects){ //all children are used for nodes 
					}
					
					tmpGO.GetComponent<LevelNode>().pbStart();
					spawnPool.Add(tmpGO);
					s.maxSpawnRate--;
					numberOfNodesToSpawn--;
				}
			}
			for(int i =0;i<numberOfNodesToSpawn;i++){ //based on numnodes to spawn
				int myIndex;
				// Uses hasPickableRule, since the draw can only land on indexes that have an entry
				// in relativeRateIndex.
				if(!hasPickableRule(relativeRateDenominator)){
					break;
				}
				do{
					
					myIndex = getRelativeIndexfromtInt(relativeRateDenominator);
					
				}while(NodeRules[myIndex].maxSpawnRate<=0);
				NodeRules[myIndex].maxSpawnRate--;
				
				GameObject finSource = GameObject.Find(NodeRules[myIndex].myName);
				// A missing source costs a draw: the rule's maxSpawnRate is already spent and
				// nothing joins the pool.
				GameObject finDirect= finSource!=null ? (GameObject)Instantiate(finSource) : null;				if(finDirect!=null){
					tmpGO = finDirect;
				}
				else{
					Debug.Log(NodeRules[myIndex].myName+"     this is a problem!!!!!!!!!    RESET YOUR PLUGGED FOLDER!");
					continue;
				}
				
				
				pb_Object[] pbObjects = tmpGO.GetComponentsInChildren<pb_Object>();
				tmpGO.GetComponent<LevelNode>().pbStart();
				spawnPool.Add(tmpGO);
			}
		}
	}

	private bool hasPickableRule(int relativeRateDenominator){
		// only the rules getRelativeIndexfromtInt can return: one per entry of relativeRateIndex, whose range the draw reaches
		for(int i = 0;i<relativeRateIndex.Count;i++){
			// Entry i covers draws above the previous total, or above -1 for the first, up to its
			// own total, capped at denominator-1. Totals [0, 3] with denominator 3: entry 0 covers
			// draw 0, since -1 < min(0, 2), and entry 1 covers 1 to 2, since 0 < min(3, 2).
			int low = i==0 ? -1 : relativeRateIndex[i-1];
			if(NodeRules[i].maxSpawnRate>0 && (relativeRateDenominator<=0 || low < Math.Min(relativeRateIndex[i], relativeRateDenominator-1))){
				return true;
			}
		}
		return false;
	}

	// Use this for initialization
	void Start () {
		// Needs an active AstarPath and at least one LevelNode, whose position and collider size
		// seed the bounds.
		if(AstarPath.active == null){
			Debug.LogError("There is no AstarPath active in this scene!");
			return;
		}
		Pathfinding.RecastGraph graphWall;
		{
			// The graphs array is replaced by a copy one slot longer, with the new recast graph in
			// the last slot.
			Pathfinding.NavGraph[] newGraphs = new Pathfinding.NavGraph[AstarPath.active.graphs.Length+1];
			System.Array.Copy(AstarPath.active.graphs, newGraphs, AstarPath.active.graphs.Length);
			newGraphs[newGraphs.Length-1] = new Pathfinding.RecastGraph();
			graphWall = newGraphs[newGraphs.Length-1] as  Pathfinding.RecastGraph;
			
			graphWall.cellHeight = 0.5f;
			graphWall.cellSize = 0.5f;
			graphWall.useTiles = true;
			graphWall.characterRadius = 0.7f;
			graphWall.rasterizeMeshes = true;
			graphWall.rasterizeColliders = false;
			graphWall.mask = Strafe_Utils.AllLayersExcept( new int[]{LayerNumber.LockedDoors} );
			
			AstarPath.active.graphs = newGraphs;
		}
	
			LevelNode[] levelNodes = FindObjectsOfType<LevelNode>() ;
			Bounds wholeLevel;
		
				wholeLevel = new Bounds( levelNodes[0].transform.position, levelNodes[0].GetComponent<BoxCollider>().size );

		foreach( LevelNode l in levelNodes )
		{

				if(l==null)
						continue;
				wholeLevel.Encapsulate(l.GetComponent<BoxCollider>().bounds );
		}
		
		// The forced bounds enclose every room collider, so the graph spans the whole generated
		// level.
		graphWall.forcedBoundsCenter = wholeLevel.center;
		graphWall.forcedBoundsSize = wholeLevel.size;
		graphWall.active = AstarPath.active;
	}
    protected override void Awake() {
		base.Awake();
    }
    public void allLoaded(){
        // Runs the whole base generation again: seeding, pool filling, placement, trimming and
        // cleanup.
        base.Awake();
    }
	protected void Update(){
		if(!b){
			b=true;
		}
	}
	protected void ScanHide(){
		// Unlike the base Start, it does not hide rooms first; it only shows them when LuftMan
		// exists.
		AstarPath aPath = null;
		if(GameObject.Find("A*")!=null){
			aPath =  GameObject.Find("A*").GetComponent<AstarPath>();
			aPath.Scan();
		}


		if(GameObject.Find("LuftMan")!=null){
			unhideNodes();
		}
	}

    public override void destroyProblemNodes(){
		//this tells what isnt attached in the scene and destroys that
		LevelNode[] placedNodes = FindObjectsOfType<LevelNode>();
		List<GameObject> placedNodeGameObjects= new List<GameObject>();
		foreach(LevelNode l in placedNodes){
			placedNodeGameObjects.Add(l.gameObject);
		}
		// Placed rooms are struck off the list of scene LevelNodes, so what remains are sources
		// and unplaced copies, which are destroyed below.
		foreach(GameObject go in nodes){
			if(placedNodeGameObjects.Contains(go)){
				placedNodeGameObjects.Remove(go);
		                Renderer[] bobby = go.GetComponentsInChildren<Renderer>();
		                foreach(Renderer bob in bobby){
		                    // A renderer that uses a lightmap has its index raised by one, e.g. 0
		                    // becomes 1, except under a root named Welcome 1.
		                    if(bob.lightmapIndex!=-1){
		                        if(bob.gameObject.transform.root.name=="Welcome 1"){
		                            Debug.Log("Skipping");
		                        }
		                        else{
		                            bob.lightmapIndex += 1;
		                        }
		}

		 }
			}
		}
		foreach(GameObject m in placedNodeGameObjects){
			// DestroyImmediate removes them at once, so later code in the same frame no longer
			// finds them.
			DestroyImmediate(m);
		}
	}
}
