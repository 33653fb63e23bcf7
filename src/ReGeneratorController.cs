/*
 * Records the layout of a generated level and rebuilds it later from the same scenes. SaveRoomData
 * snapshots each placed node's scene build index, pose and door links, and copies the level-gen
 * random state. BuildLevelWithCurrentData reads those dictionaries, so it needs SaveRoomData
 * first. The rebuild loads each recorded scene additively, pins the welcome room at its saved pose
 * and snaps the other rooms onto placed neighbours by saved door indices. It then refills the
 * generator's PlacedNodes in the saved grouping and restores the saved random state.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic ;
using System.Collections.ObjectModel ;
using SharpNeat.Utility ;
using UnityEngine.SceneManagement ;

public class ReGeneratorController : MonoBehaviour {

	public Dictionary<int,LevelNode1> BuildIndexToNode ;



	protected FastRandom PostLevelGenRandomState;

	protected Dictionary<string,int> NameToIndex ;
	protected Dictionary<int,SZ_RoomData> IndexToRoomData ;
	protected int TotalPlacedNodes ;

	
	
	/// <summary>
	/// Per-room snapshot keyed by scene build index, with one Connection per neighbour link.
	/// </summary>
	public struct SZ_RoomData
	{
		public int buildSettingsIndex ;
		public Vector3 Position ;
		public Quaternion Rotation ;
		public List<Connection> Connections ;
	}
	public struct Connection
	{
		public int OurDoorIndex ;
		public int otherBuildSettingIndex ;
		public int otherDoorIndex ;
	}
	public List<List<SZ_RoomData>> OurPlacedNodes ;
	
	public IEnumerator SaveRoomData()
	{
		yield return new YieldInstruction() ;
		
		CreatePlacedNodesAsRoomData() ;
		
		PostLevelGenRandomState = new FastRandom(LevelGenManager.Random);
	}

	public IEnumerator BuildLevelWithCurrentData()
	{
		yield return new YieldInstruction() ;

		int NumPlaced = 0 ;
		AsyncOperation AO = null ;
		Queue<int> indexz = new Queue<int>(NameToIndex.Values) ;
		
		
		// Scenes load one at a time: a new load starts only after the previous AsyncOperation is
		// done, and the break leaves once every recorded index has been dequeued.
		while ( NumPlaced < TotalPlacedNodes ) 
		{
			yield return new YieldInstruction() ;
			
			if ( AO == null )
			{
				if ( indexz.Count == 0 )
				{
					break ;
				}
				int sceneIndex = indexz.Dequeue() ;
				
				AO = SceneManager.LoadSceneAsync(sceneIndex,LoadSceneMode.Additive) ;
			}
			if ( !AO.isDone )
			{
				yield return new YieldInstruction() ;
				continue ;
			}
			else
			{
				AO = null ;
			}
		}
		
		BuildIndexToNode = new Dictionary<int,LevelNode1>() ;

		for ( int i = 0 ; i < SceneManager.sceneCount ; i ++ )
		{
			Scene u = SceneManager.GetSceneAt(i) ;
			
			// Only scenes with a recorded build index are indexed, and their first root object
			// must carry LevelNode1; if two loaded scenes share a build index, the first one found
			// is kept.
			if ( NameToIndex.ContainsValue ( u.buildIndex ) )
			{
				GameObject[] RootGos = u.GetRootGameObjects() ;
				if ( RootGos.Length < 1 )
				{
					Debug.LogError ( "Trying To index Scene with nothing in it" ) ;
				}
				else
				{
					LevelNode1 ln1 = u.GetRootGameObjects()[0].GetComponent<LevelNode1>() ;
					if ( ln1 == null )
					{
						continue ;
					}
					
					
					LevelGenManager.TheLevelGenManager.RecordLevelUseID ( ln1.gameObject.scene.buildIndex, ln1.name, ln1.nodeClass ) ;
					
					ln1.indexSelf();
					ln1.RecordPositionAsNavMeshOffset();
					
					if ( !BuildIndexToNode.ContainsKey(u.buildIndex) )
					{
						BuildIndexToNode.Add ( u.buildIndex, u.GetRootGameObjects()[0].GetComponent<LevelNode1>() );
					}
				}
			}
		}
		
		
		List<LevelNode1> NonPlacedNodes = new List<LevelNode1>(BuildIndexToNode.Values) ;
		
		
		// The welcome room, the first node of the first group, is placed straight at its saved
		// pose and anchors every later snap.
		SZ_RoomData WelcomeRoomData = OurPlacedNodes[0][0] ;
		
		NonPlacedNodes.RemoveAt( NonPlacedNodes.IndexOf(BuildIndexToNode[WelcomeRoomData.buildSettingsIndex]) ) ;
		
		LevelNode1 WelcomeRoom = BuildIndexToNode[OurPlacedNodes[0][0].buildSettingsIndex] ;
		
		WelcomeRoom.transform.position = WelcomeRoomData.Position ;
		WelcomeRoom.transform.rotation = WelcomeRoomData.Rotation ;
		
		
		int attemptCount = 0 ;
		
		// Each pass picks a random unplaced room and snaps it to the first saved neighbour already
		// within 2 units of that neighbour's saved position. A room with no such neighbour yet is
		// retried on later passes, at one pass per frame, up to 100000 passes.
		while ( NonPlacedNodes.Count > 0 && attemptCount < 100000 )
		{
			attemptCount++ ;
			
			yield return new YieldInstruction() ;
			
			LevelNode1 node = NonPlacedNodes.RandomObject() ;
			
			SZ_RoomData roomData = IndexToRoomData[NameToIndex[node.name]] ;
			
			for ( int i = 0 ; i < roomData.Connections.Count ; i ++ )
			{				
				SZ_RoomData otherNodeData ;
				Connection connection = roomData.Connections[i];
				
				LevelNode1 otherNode = BuildIndexToNode[connection.otherBuildSettingIndex] ;
				otherNodeData = IndexToRoomData[connection.otherBuildSettingIndex] ;
				
				if ( Vector3.Distance(otherNode.transform.position,otherNodeData.Position) < 2 )
				{
					otherNode.SnapToMyDoor (otherNode.readonlyDoors[connection.otherDoorIndex],
					                        node, node.readonlyDoors[connection.OurDoorIndex],
					                        new LevelNode1[]{}, true);
					
					NonPlacedNodes.Remove(node) ;
					
					break ;
				}
			}
		}
		
		LevelGeoGenerator geoGen = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator ;
		
		
		geoGen.PlacedNodes = new List<List<LevelNode1>>() ;
		
		for ( int i = 0 ; i < OurPlacedNodes.Count ; i ++ )
		{
			geoGen.PlacedNodes.Add( new List<LevelNode1>() ) ;
			for ( int j = 0; j < OurPlacedNodes[i].Count; j ++ )
			{
				SZ_RoomData node = OurPlacedNodes[i][j] ;
				
				LevelNode1 RealLevelNode = BuildIndexToNode[node.buildSettingsIndex] ;
				
				RealLevelNode.FinalizePlacement() ;
				
				geoGen.PlacedNodes[i].Add ( RealLevelNode ) ;
			}
			
		}
		
		// Later random draws start from the state copied right after the original generation.
		LevelGenManager.Random = new FastRandom(PostLevelGenRandomState);
	}

	public void CreatePlacedNodesAsRoomData()
	{
		TotalPlacedNodes = 0 ;
		
		
		NameToIndex = new Dictionary<string, int>() ;
		IndexToRoomData = new Dictionary<int, SZ_RoomData>() ;
		
		OurPlacedNodes = new List<List<SZ_RoomData>>() ;
		
		LevelGeoGenerator geoGen = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator ;
		
		for ( int i = 0; i < geoGen.PlacedNodes.Count; i ++ )
		{
			OurPlacedNodes.Add(new List<SZ_RoomData>() );
			
			for ( int j = 0; j < geoGen.PlacedNodes[i].Count; j ++ )
			{
				TotalPlacedNodes++ ;
				
				LevelNode1 node = geoGen.PlacedNodes[i][j];
				
				SZ_RoomData Data = BuildRoomConnections(node);
				OurPlacedNodes[i].Add( Data ) ;
				// Dictionary.Add throws on a duplicate key, so every placed node must come from a
				// different scene build index.
				IndexToRoomData.Add(Data.buildSettingsIndex, Data) ;
			}
		}
	}
	
	protected SZ_RoomData BuildRoomConnections ( LevelNode1 node )
	{
		DictionaryIndex(node) ;		
		
		SZ_RoomData ret ;
		
		ret = new SZ_RoomData() ;
		
		ret.buildSettingsIndex = NameToIndex[node.name] ;
		ret.Position = node.transform.position ;
		ret.Rotation = node.transform.rotation ;
		ret.Connections = new List<Connection>() ;
		
		ReadOnlyCollection<LevelNodeLink> neighbors = node.getNeighbors ;
		for ( int i = 0 ; i < neighbors.Count ; i ++ )
		{
			Connection connection ;
			connection = new Connection() ;
			
			LevelNodeLink link = neighbors[i] ;
			DictionaryIndex(link.neighborNode) ;
			
			// Door indices are positions in each node's readonlyDoors list; IndexOf gives -1 if
			// the door is not there.
			connection.OurDoorIndex = node.readonlyDoors.IndexOf(link.neighborDoor.attachedTo) ;
			connection.otherBuildSettingIndex =  NameToIndex[link.neighborNode.name] ;
			connection.otherDoorIndex = link.neighborNode.readonlyDoors.IndexOf(link.neighborDoor) ;
			
			ret.Connections.Add(connection) ;
		}
		
		return ret ;
	}

	/// <summary>
	/// Maps a node's object name to its scene build index and keeps the first mapping for each
	/// name. Every name recorded here, neighbours included, becomes a scene to load on rebuild.
	/// </summary>
	protected void DictionaryIndex ( LevelNode1 node )
	{
		if ( !NameToIndex.ContainsKey( node.name ) )
		{
			int BuildScene = node.gameObject.scene.buildIndex ;
			NameToIndex.Add(node.name, BuildScene) ;
		}
	}
	
}
