/*
 * Builds a level at scene start from room objects. Awake seeds the random generator, picks an even
 * room count between minNodes and maxNodes, fills spawnPool with room copies drawn by weighted
 * rules, then grows a chain from startRoom and caps it with endRoom. Leftover pool rooms are then
 * snapped onto the last placed room. Strict connectors left with one attached door release their
 * neighbour's door, and whatever is still in spawnPool is destroyed. The nodes list holds placed
 * rooms in placement order, and the builders step back through it when a room runs out of usable
 * doors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelNodeManager : MonoBehaviour {
	/// <summary>
	/// When true, Awake fills the pool with generateSpawnPool from scene objects instead of
	/// loadSpawnPool.
	/// </summary>
	public bool DirtyTest;
	public string nodeManagerEditorSpawnPool;
    public List<GameObject> spawnPool = new List<GameObject>();
    public GameObject startRoom;
    public GameObject endRoom;
    /// <summary>
    /// Placed rooms in the order they were attached, beginning with startRoom; backing up means
    /// moving to the previous entry.
    /// </summary>
    public List<GameObject> nodes = new List<GameObject>();
	public List<nodeSpawner> NodeRules = new List<nodeSpawner>();
	public UnityEngine.Object[] loaded;
	public string SpawnPoolFolder;
	public float minNodes;
	public float maxNodes;
	public string seed;
	/// <summary>
	/// Running totals of each rule's relativeRate, e.g. rates 2, 3 and 5 give [2, 5, 10]; read by
	/// getRelativeIndexfromtInt.
	/// </summary>
	public List<int> relativeRateIndex; 
	public int numberOfNodesToSpawn;
	GameObject node;

	protected virtual void Awake() {
		setSeed(seed);
		fixNodesMinMax();
		// Rounded float draw, e.g. min 4 and max 9 drawing 6.6 gives 7, which the next step raises
		// to 8.
		numberOfNodesToSpawn = Mathf.RoundToInt(UnityEngine.Random.Range(minNodes,maxNodes));
		// Half of this count becomes the chain between startRoom and endRoom in
		// generateNodesUpdate.
		if(numberOfNodesToSpawn%2!=0){ //makes it even so that the tail can get placed
			numberOfNodesToSpawn++;
		}
		
		if (!DirtyTest) {
			loadSpawnPool(SpawnPoolFolder);

		} else {
			Debug.Log("try");
			generateSpawnPool();

		}

		// Order matters: the chain needs the filled pool, fillNodesRandomly grows from the last
		// entry of nodes, and destroyProblemNodes removes only what both placers left in
		// spawnPool.
		generateNodesUpdate();
		fillNodesRandomly();
		trimBranches();


		destroyProblemNodes();
    }
	/// <summary>
	/// Same weighted loop as loadSpawnPool, but each copy is cloned from a scene object found by
	/// the rule's name, and no minimum copies are made.
	/// </summary>
	private void generateSpawnPool(){ //generate rules base
		
		GameObject	tmpGO = null;
			
			// With no rules the loop below breaks on its first pass, so the pool stays empty.
			if(NodeRules.Count<1){
						
								
					Debug.Log("noderules is empty");
		
			}
		
		int relativeRateDenominator =0;
		relativeRateIndex = new List<int>();
		foreach(nodeSpawner s in NodeRules){ 
			relativeRateDenominator+=s.relativeRate;
			if(relativeRateIndex.Count ==0){
				relativeRateIndex.Add(s.relativeRate);
			}
			else{
				relativeRateIndex.Add(s.relativeRate + relativeRateIndex[relativeRateIndex.Count-1]);
			}
		}
			for(int i =0;i<numberOfNodesToSpawn;i++){
			int myIndex;
			// Guards the redraw loop below, which ends only once it draws a rule with maxSpawnRate
			// left.
			if(!hasSpawnableRule(relativeRateDenominator)){
				break;
			}
			do{
			
			myIndex = getRelativeIndexfromtInt(relativeRateDenominator);
				
			}while(NodeRules[myIndex].maxSpawnRate<=0);
			NodeRules[myIndex].maxSpawnRate--;
				
					 GameObject finDirect = null;
					// Instantiate throws on a null source, so a name with no matching object lands
					// in the catch; the rule's maxSpawnRate is already spent by then.
					try{
						finDirect= (GameObject)Instantiate( GameObject.Find(NodeRules[myIndex].myName));
				}catch (Exception e){
					Debug.Log(NodeRules[myIndex].myName);
					continue;
				}
					if(finDirect!=null){
						tmpGO = finDirect;
					}
					else{
						Debug.Log(NodeRules[myIndex].myName+"     this is a problem!!!!!!!!!    RESET YOUR PLUGGED FOLDER!");
					}
					
			
			
			pb_Object[] pbObjects = tmpGO.GetComponentsInChildren<pb_Object>();
			foreach(pb_Object pb in pbObjects){ //all children are used for nodes 
			}
			tmpGO.GetComponent<LevelNode>().pbStart();
			spawnPool.Add(tmpGO);
		}
	}


	/// <summary>
	/// Rescans the A* graph when an object named A* exists and logs every PluggedDoor left
	/// unattached. It then deactivates all placed rooms and reactivates them only when an object
	/// named LuftMan is present.
	/// </summary>
	void Start() {
		AstarPath aPath = null;
		if(GameObject.Find("A*")!=null){
			aPath =  GameObject.Find("A*").GetComponent<AstarPath>();
			aPath.Scan();
		}
		PluggedDoor[] list = FindObjectsOfType <PluggedDoor>();
		foreach(PluggedDoor p in list){
			if(!p.getAttached()){
				Debug.Log(p.gameObject.transform.position +"   "+p.gameObject.name);
			}
		}



		hideNodes();
		if(GameObject.Find("LuftMan")!=null){
			unhideNodes();
		}
	}


    /// <summary>
    /// Runs after placement: every room still in spawnPool found no place, so each one is
    /// destroyed, though the list keeps the references.
    /// </summary>
    public virtual void destroyProblemNodes(){
		//perfrom any leftover actions before game start here
		foreach(GameObject go in spawnPool){
				Debug.Log("There was a problem with"+go+"Destroyed");
				Destroy(go);
		}

	}





	protected void trimBranches() {
		foreach(GameObject n in nodes){
            trimBranch(n);
		}
	}
	/// <summary>
	/// For a room whose NodeScripting has StrictConnector set and that has exactly one attached
	/// door, marks the door from getDataObject as unattached and repeats on that door's root
	/// object. This cascades: a strict connector with two attached doors drops to one once its
	/// dead-end neighbour lets go, and is then trimmed in turn. The room itself stays in nodes.
	/// </summary>
	protected void trimBranch(GameObject gO){
		if(gO.GetComponent(typeof(NodeScripting))!=null){
			NodeScripting nS = (NodeScripting)gO.GetComponent(typeof(NodeScripting));
			if(nS.StrictConnector){
				List<GameObject> doorGOList = gO.GetComponent<LevelNode>().getAllDoors();
				List<GameObject> connectedDoors = new List<GameObject>();
				foreach(GameObject d in doorGOList){
					
					IDoorWay dW = (IDoorWay)d.GetComponent(typeof(IDoorWay));
					if(dW.getAttached()){
						connectedDoors.Add(d);
					}
				}
				if(connectedDoors.Count==1){
					
					IDoorWay dW0 = (IDoorWay)connectedDoors[0].GetComponent(typeof(IDoorWay));
                    GameObject dataDoor = dW0.getDataObject();
					IDoorWay od = (IDoorWay)dataDoor.GetComponent (typeof(IDoorWay));
					od.setAttached(false);
                    // Errors from deeper in the cascade are logged, so trimBranches still visits
                    // the remaining rooms.
                    try{
						trimBranch(dataDoor.transform.root.gameObject);
					}catch(Exception ex){
						Debug.LogError(ex);
					}
				}
			}
		}
	}

	public void unhideNodes(){
		foreach(GameObject g in nodes){
			g.SetActive(true);
		}
	}
	public void hideNodes(){
		foreach(GameObject g in nodes){
			g.SetActive(false);
		}
	}
	/// <summary>
	/// Loads the spawn pool.
	/// </summary>
	/// <param name="spwnPool">Spwn pool.</param>
	public virtual void loadSpawnPool(string spwnPool){
		// With no rules set, one rule is made per LevelNode resource in the folder. While playing,
		// it first clones each rule's minSpawnRate copies, then fills the rest of
		// numberOfNodesToSpawn by weighted draws. Copies are loaded from SpawnPoolFolder, whatever
		// the argument is.
		GameObject tmpGO = null;
		if(NodeRules.Count<1){
			loaded = Resources.LoadAll(spwnPool, typeof(LevelNode));
			for(int i = 0;i<loaded.Length;i++){
				string myName = "";
				myName = loaded[i].name;
				nodeSpawner n = new nodeSpawner(myName,0,50);
				NodeRules.Add(n);
			}
			loaded =new UnityEngine.Object[0];
		}
		if(Application.isPlaying){
        int relativeRateDenominator =0;
            relativeRateIndex = new List<int>();
            foreach(nodeSpawner s in NodeRules){ 
                relativeRateDenominator+=s.relativeRate;
                if(relativeRateIndex.Count ==0){
                    relativeRateIndex.Add(s.relativeRate);
                }
                else{
                    relativeRateIndex.Add(s.relativeRate + relativeRateIndex[relativeRateIndex.Count-1]);
                }
				for(int i = 0; i< s.minSpawnRate;i++){ //based on rules instead of actual designer additions
		                    tmpGO = (Instantiate(Resources.Load(SpawnPoolFolder+"/"+s.myName)) as GameObject);
		                    pb_Object[] pbObjects = tmpGO.GetComponentsInChildren<pb_Object>();


				    tmpGO.GetComponent<LevelNode>().pbStart();
				    spawnPool.Add(tmpGO);
				    // Each minimum copy uses up one maxSpawnRate and one numberOfNodesToSpawn, so
				    // the weighted loop only adds the rest. E.g. a count of 8 with 3 minimums
				    // leaves 5, and generateNodesUpdate later chains 5/2 = 2 rooms.
				    s.maxSpawnRate--;
				    numberOfNodesToSpawn--;
			}
            }
		for(int i =0;i<numberOfNodesToSpawn;i++){ //based on numnodes to spawn
			int myIndex;
			if(!hasSpawnableRule(relativeRateDenominator)){
				break;
			}
			do{
			
			myIndex = getRelativeIndexfromtInt(relativeRateDenominator);
				
			}while(NodeRules[myIndex].maxSpawnRate<=0);
			NodeRules[myIndex].maxSpawnRate--;
				GameObject myResource = (Resources.Load(SpawnPoolFolder+"/"+NodeRules[myIndex].myName) 
            								as GameObject);
				if(myResource!=null){
					tmpGO = Instantiate(myResource);
				}
				else{
					Debug.Log(NodeRules[myIndex].myName+"     this is a problem!!!!!!!!!    RESET YOUR PLUGGED FOLDER!");
				}
			
			pb_Object[] pbObjects = tmpGO.GetComponentsInChildren<pb_Object>(); //all children are used for nodes 

			tmpGO.GetComponent<LevelNode>().pbStart();
			spawnPool.Add(tmpGO);
		}
		}
	}
	/// <summary>
	/// can be called from editor or from awake. 
	/// </summary>
	/// <param name="rRI">Rri.</param>
	protected int getRelativeIndexfromtInt(int rRI){
		int index = -1;
		if(rRI<=0 && relativeRateIndex.Count>0){
			return UnityEngine.Random.Range(0,relativeRateIndex.Count);
		}
		int random = UnityEngine.Random.Range(0,rRI);
		for(int i = 0;i<relativeRateIndex.Count;i++){
			if(random <=relativeRateIndex[i]){
				index = i;
				break;
			}
		}
		return index;
	}

	/// <summary>
	/// True when some rule still has maxSpawnRate left and can be drawn: any such rule when the
	/// total rate is zero, since the pick is then uniform, otherwise only one with a nonzero
	/// relativeRate.
	/// </summary>
	private bool hasSpawnableRule(int relativeRateDenominator){
		foreach(nodeSpawner s in NodeRules){
			if(s.maxSpawnRate>0 && (relativeRateDenominator<=0 || s.relativeRate>0)){
				return true;
			}
		}
		return false;
	}

	protected void fixNodesMinMax(){
		// Swaps bounds entered in reverse, so Random.Range gets the smaller value first.
		if (minNodes > maxNodes) {
			float tmp = maxNodes;
			float tmp2 = minNodes;
			minNodes = tmp;
			maxNodes = tmp2;
		}
	}

	/// <summary>
	/// Sets the seed based on string given and then assigns the random string
	/// </summary>
	/// <param name="s">S.</param>
	protected void setSeed(string s){
		// When empty or null, the seed field records the generator's current seed. A number such
		// as "007" seeds with 7 and rewrites the field to "7". Other text seeds with its
		// Animator.StringToHash value, so the same text gives the same draw sequence, and the
		// field keeps the text.
		if(s==null||s.Length == 0){
			seed = UnityEngine.Random.seed.ToString();
		}
		else{
			int numberSeed;
			bool isNumber = Int32.TryParse (s, out numberSeed);
			if(isNumber){
				Debug.Log(numberSeed+"    this was it");
				UnityEngine.Random.seed = numberSeed;
				seed = numberSeed.ToString();
			}
			else{
				UnityEngine.Random.seed = Animator.StringToHash(s);
			}
		}
	}
	/// <summary>
	/// Attaches leftover pool rooms to whichever room was placed last, starting from the end of
	/// nodes, which is the end room once generateNodesUpdate has attached it. A door of width 4
	/// takes only a pool room with a free normal door, and width 10 only one with a free tile door.
	/// Each time trys passes 100, deads grows; once deads exceeds numberOfNodesToSpawn the loop
	/// gives up with rooms still pooled.
	/// </summary>
	protected void fillNodesRandomly(){
		GameObject tmpGO;
		GameObject tmpDoor;
		GameObject gOReference = nodes[nodes.Count -1];
		LevelNode lN = gOReference.GetComponent<LevelNode>();
		int amountOfNodes =0;
		int trys =0; 
		int deads = 0;
		while (spawnPool.Count>0){
			if(trys>100){ //added to escape loop
				deads++;
				if(deads>numberOfNodesToSpawn){
					break;
				}
				trys =0;
				gOReference = nodes[nodes.Count -1];
				lN = gOReference.GetComponent<LevelNode>();
			}
			tmpDoor = lN.getRandomUnAttachedDoor();
			if(tmpDoor==null){
				trys++;
				gOReference = nodes[nodes.Count -1];
				lN = gOReference.GetComponent<LevelNode>();
				continue;
			}
			tmpGO = nodes[nodes.Count - 1];
			
			
			IDoorWay t = (IDoorWay)tmpDoor.GetComponent(typeof(IDoorWay));
			
			
			GameObject goCandidate = null;
		if(t.Dimension.x==4)
				{
		
				List<GameObject> viablenodes = new List<GameObject>();
				foreach(GameObject tryNode in spawnPool){
					if(gOReference.GetComponent(typeof(NodeScripting))!=null){
						NodeScripting myScript = (NodeScripting) gOReference.GetComponent(typeof(NodeScripting));
						if (!myScript.approveGO(tryNode)){
							continue;
						}
					}
					if(tryNode.GetComponent<LevelNode>().getRandomUnAttachedNormalDoor()!=null){
						viablenodes.Add(tryNode);
					}
						// The pick runs inside the pool loop, so each pass overwrites tmpGO and
						// goCandidate and the last pick made is kept; trys rises once per pool
						// room seen while the viable list is still empty.
						int random2 = UnityEngine.Random.Range(0,viablenodes.Count);
						if(viablenodes.Count==0){
							trys++;
							continue;
						}
						else{
						tmpGO = viablenodes[random2];	
						goCandidate = tmpGO.GetComponent<LevelNode>().getRandomUnAttachedNormalDoor();
						}
						
				}
			}
			if(t.Dimension.x==10){
				
				List<GameObject> viablenodes = new List<GameObject>();
				foreach(GameObject tryNode in spawnPool){
					if(gOReference.GetComponent(typeof(NodeScripting))!=null){
						NodeScripting myScript = (NodeScripting) gOReference.GetComponent(typeof(NodeScripting));
						if (!myScript.approveGO(tryNode)){
							continue;
						}
					}
					if(tryNode.GetComponent<LevelNode>().getRandomUnAttachedTileDoor()!=null){
						viablenodes.Add(tryNode);
					}
						
					int random2 = UnityEngine.Random.Range(0,viablenodes.Count);
					if(viablenodes.Count==0){
						trys++;
						continue;
					}
					else{
					tmpGO = viablenodes[random2];
						goCandidate = tmpGO.GetComponent<LevelNode>().getRandomUnAttachedTileDoor();
					}

				}
				
			}
			LevelNode sceneLevelNode = tmpGO.GetComponent<LevelNode>();
			sceneLevelNode.myManager = this.GetComponent<LevelNodeManager>();
			if(LevelNode.snapDoorToDoor(tmpDoor, goCandidate)){

				nodes.Add(tmpGO);
			tmpGO.name += " Pass 2 --- "+amountOfNodes;
				spawnPool.Remove(tmpGO);			
				amountOfNodes ++;
				// Success resets the try count and makes the new room the one to grow from next.
				trys =0;
				gOReference = nodes[nodes.Count -1];
				lN = gOReference.GetComponent<LevelNode>();
			}
			else{
				trys++;
				continue;
			}
			
		}
	}

	/// <summary>
	/// Grows a single chain from startRoom. Each step takes a free door on the current room and
	/// picks a pool room with a door of the same Dimension, approved by the current room's
	/// NodeScripting if it has one. It snaps the two and moves on to the new room. It stops after
	/// numberOfNodesToSpawn/2 rooms, e.g. 8 gives 4, then attaches endRoom through normal doors.
	/// </summary>
	protected void generateNodesUpdate(){
		GameObject tmpGO;
		GameObject tmpDoor;
		GameObject gOReference = startRoom;
		LevelNode lN = gOReference.GetComponent<LevelNode>();

		startRoom.GetComponent<LevelNode>().pbStart();
		endRoom.GetComponent<LevelNode>().myManager = this;
		nodes.Add (gOReference);
		int amountOfNodes =0;
		int trys =0;
		while(amountOfNodes<numberOfNodesToSpawn/2){
			// After more than 100 failures on one room, or at once when the room has no free door,
			// the builder steps back to the room placed before it; backing up past startRoom ends
			// the chain early.
			if(trys >100){ 
				if(nodes.IndexOf(gOReference) -1>=0){
					trys =0;
					gOReference = nodes[nodes.IndexOf(gOReference) -1];
					lN = gOReference.GetComponent<LevelNode>();
				}
				else{
					Debug.Log("Serious Failure");
					break;
				}

				
			}
		
		tmpDoor = lN.getRandomUnAttachedDoor();
		if(tmpDoor==null){
				trys = 0;
				if(nodes.IndexOf(gOReference) -1<0){
					Debug.Log("Serious Failure");
					break;
				}
				gOReference = nodes[nodes.IndexOf(gOReference) -1];
				lN = gOReference.GetComponent<LevelNode>();
				continue;
		}
		tmpGO = null;
		

		IDoorWay t = (IDoorWay)tmpDoor.GetComponent(typeof(IDoorWay));
		GameObject tmpRandomDoor = null;


		List<GameObject> viablenodes = new List<GameObject>();
		foreach(GameObject tryNode in spawnPool){

				if(tryNode.GetComponent<LevelNode>().getRandomDoorOfSize((int)t.Dimension.x,(int)t.Dimension.y)!=null){ 
				if(gOReference.gameObject.GetComponent(typeof(NodeScripting))!=null){
					NodeScripting myScript = (NodeScripting) gOReference.gameObject.GetComponent(typeof(NodeScripting));
					if (myScript.approveGO(tryNode)){
						viablenodes.Add(tryNode);
					}
				}
				else viablenodes.Add(tryNode);
					
				}
			}
		int random = UnityEngine.Random.Range(0,viablenodes.Count);

		if(viablenodes.Count==0){
			trys++;
			continue;

		}
		else{
			tmpGO = viablenodes[random];
			tmpRandomDoor =  tmpGO.GetComponent<LevelNode>().getRandomUnAttachedDoorOfSize((int)t.Dimension.x,(int)t.Dimension.y);
		
		LevelNode sceneLevelNode = tmpGO.GetComponent<LevelNode>();
		sceneLevelNode.myManager = this.GetComponent<LevelNodeManager>();
		IDoorWay sD = (IDoorWay)tmpRandomDoor.GetComponent(typeof (IDoorWay));
		if(LevelNode.snapDoorToDoor(tmpDoor, tmpRandomDoor)){
			nodes.Add(tmpGO);
			spawnPool.Remove(tmpGO);
			amountOfNodes ++;
			trys=0;
			gOReference = tmpGO;
			lN = gOReference.GetComponent<LevelNode>();
		}
		else{
			trys++;
			continue;
		}
		}
		


		
		}
		GameObject endGOReference = endRoom;
		LevelNode endLN = endGOReference.GetComponent<LevelNode>();
		endLN.pbStart();


		bool endFound = false; //have a bool of attachment
		trys =0;
		// The end room allows only 20 failures per room before stepping back; a room with no free
		// normal door just counts a failure, so it is left after 21 passes.
		while(!endFound){ 
			if(trys >20){ 
				Debug.Log("Bad tail");
				if(nodes.IndexOf(gOReference) -1>=0){
					trys =0;
					gOReference = nodes[nodes.IndexOf(gOReference) -1];
					lN = gOReference.GetComponent<LevelNode>();
				}
				else{
					Debug.Log("Serious Failure");
					break;
				}
				
				
			}
			
			
			tmpDoor = lN.getRandomUnAttachedNormalDoor();

			

			if(tmpDoor==null){
				Debug.Log("Failing safe here");
				trys++;
			}
			else if(LevelNode.snapDoorToDoor(tmpDoor,endLN.getRandomUnAttachedNormalDoor())){
				// endRoom becomes the last entry of nodes, which is where fillNodesRandomly
				// starts.
				nodes.Add (endGOReference);
				
				
				trys =0;
				endFound = true;

			}
			else{
				trys++;
				continue;
			}
		}
	}
	protected GameObject getRandomGOFromPool(){
		// Uniform pick; on an empty list index 0 is out of range and the indexer throws, as it
		// also does in getRandomPlacedGO.
		int pick = UnityEngine.Random.Range (0, spawnPool.Count);
		return spawnPool[pick];
	}
	protected GameObject getRandomPlacedGO(){
		int pick = UnityEngine.Random.Range (0, nodes.Count);
		return nodes[pick];
	}
	/// <summary>
	/// Returns the live list itself, so callers see and can change the placements.
	/// </summary>
	public List<GameObject> Getnodes(){
		return nodes;
	}
}
