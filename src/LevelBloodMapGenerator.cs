using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelBloodMapGenerator : MonoBehaviour
{
	public static LevelBloodMapGenerator Instance = null;

	#region todispose list

	public List<Texture2D> ToDispose = new List<Texture2D>();

	#endregion

	#region prefabs spawned

	[SerializeField] private float WallDripMinDelay;

	protected static List<GameObject> ceilingDrips = new List<GameObject> ();
	private GameObject _ceilingDripPrefab;
	private GameObject CeilingDripPrefab
	{
		get
		{
			if( _ceilingDripPrefab == null )
			{
				_ceilingDripPrefab = Resources.Load<GameObject>("GIBS/BloodSprays/BloodDrip_Ceil");
			}
			
			return _ceilingDripPrefab;
		}
	}
	
	protected static List<GameObject> toxicEffects = new List<GameObject> ();
	private GameObject _toxicParticlePrefab;
	private GameObject ToxicParticlePrefab
	{
		get
		{
			if( _toxicParticlePrefab == null )
			{
				_toxicParticlePrefab = Resources.Load<GameObject>("GIBS/BloodSprays/Toxic_Floor");
			}
			
			return _toxicParticlePrefab;
		}
	}
	
	#endregion

	[SerializeField] private int TextureApplicationsPerFrame = 1;
	[SerializeField] private int BaseSizeForMultiplier = 32;

	private List<WallDrip> activeWallDrips = new List<WallDrip> ();

	void Start()
	{
		if( LevelGenManager.TheLevelGenManager == null )
		{
			IEnumerator enumerator = Internal_GenerateBloodMap();
			while( enumerator.MoveNext() ) {}
		}

		if (Instance != null)
			throw new System.Exception ("is there another instance of LevelBloodMapGenerator?");
		Instance = this;
	}

	public IEnumerator Internal_GenerateBloodMap()
	{
		if( LevelGenManager.TheLevelGenManager == null )
		{
			yield break;	
		}
		
		ScriptedMovement[] movements = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.movements;

		for( int i = 0; i < movements.Length; i++ )
		{
			ScriptedMovement movement = movements[i];
			if( !movement.gameObject.activeInHierarchy )
			{
				continue;	
			}
			
			CollisionFloors floors = movement.GetComponentInChildren<CollisionFloors>();
			CollisionWalls walls = movement.GetComponentInChildren<CollisionWalls>();
			CollisionCeiling ceil = movement.GetComponentInChildren<CollisionCeiling>();
			if( floors != null )
			{
				floors.gameObject.SetActive( false );
			}
			if( walls != null )
			{
				walls.gameObject.SetActive( false );
			}
			if( ceil != null )
			{
				ceil.gameObject.SetActive( false );
			}
		}
		
		LevelGeoGenerator generator = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
		List<LevelNode1> nodes = generator.CurrentlyPlacedNodes;
		
		foreach( LevelNode1 node in nodes )
		{
			if( node.Type == LevelNode1.NodeType.Start )
			{
				continue;
			}
			
			GameObject folder = node.FolderObject;
			if( folder != null )
			{
				BloodMapTexture[] bloodMapTextures = BloodMapTexture.GetAllBloodMapTexturesInActiveChildren( folder );
				
				//begin light map optimization, stored helpers for later
				MeshRenderer rend;
				int rendererSize = 0;
				BloodMapUVHelper[] helpers = new BloodMapUVHelper[bloodMapTextures.Length];
				for( int i = 0; i < bloodMapTextures.Length; i++ )
				{
					BloodMapTexture tex = bloodMapTextures[i];
					rend = tex.GetComponent<MeshRenderer>();
					if( rend != null )
					{
						helpers[i] = new BloodMapUVHelper( rend.GetComponent<MeshFilter>().mesh );

						if( rend.sharedMaterials.Length != rend.materials.Length )
						{
#if UNITY_EDITOR
							if(Application.isPlaying)
							{
								rendererSize += rend.sharedMaterials.Length;
								List<Material> materials = new List<Material>( rend.sharedMaterials );
								materials.Add( rend.materials[ rend.materials.Length - 1 ] );
								rend.sharedMaterials = materials.ToArray();
							}
#else
							rendererSize += rend.sharedMaterials.Length;
							List<Material> materials = new List<Material>( rend.sharedMaterials );
							materials.Add( rend.materials[ rend.materials.Length - 1 ] );
							rend.sharedMaterials = materials.ToArray();
#endif
						}
					}
					else
						throw new UnityException ("Blood Map Texture attached down on object without renderer!");

					yield return null;
				}
				
				for( int t = 0; t < bloodMapTextures.Length; t++ )
				{
					BloodMapTexture tex = bloodMapTextures[t];
					MeshRenderer render = tex.GetComponent<MeshRenderer>();
					if( helpers[ t ] == null )
					{
						Debug.Log( helpers.Length + "   " + tex.MaterialIndex );
					}
					tex.SetupOptimalShader( helpers[ t ], render.sharedMaterials[ tex.MaterialIndex ], false );
					if( rendererSize > 0 )
					{
						List<Material> materials = new List<Material>( render.sharedMaterials );
						if( materials.Count > render.materials.Length )
						{
							materials.RemoveAt( materials.Count - 1 );
							render.sharedMaterials = materials.ToArray();
							rendererSize--;
						}
					}

					yield return null;
				}
			}

			yield return StartCoroutine( generator.StitchUVsWithLastMesh( node ) );
			
		}
		
		foreach( ScriptedMovement movement in movements )
		{
			if( !movement.gameObject.activeInHierarchy )
			{
				continue;	
			}
			
			CollisionFloors floors = movement.GetComponentInChildren<CollisionFloors>();
			CollisionWalls walls = movement.GetComponentInChildren<CollisionWalls>();
			CollisionCeiling ceil = movement.GetComponentInChildren<CollisionCeiling>();
			if( floors != null )
			{
				floors.gameObject.SetActive(true);
			}
			if( walls != null )
			{
				walls.gameObject.SetActive(true);
			}
			if( ceil != null )
			{
				ceil.gameObject.SetActive(true);
			}
		}
	}

	void Update()
	{
		for( int i = 0; i < ToDispose.Count; i++ )
			Destroy( ToDispose[i] );

		if( ToDispose.Count > 0 )
			ToDispose.Clear();

		// wall drip blood simulation
		for( int i = 0; i < activeWallDrips.Count; i++ )
		{
			WallDrip drip = activeWallDrips[i];
			if( Time.time > drip.NextDripTime )
			{
				drip.BloodMap.SetPixel( drip.CurrentUV, BloodMapPixel.Blood );
				drip.CurrentUV += Vector2.down / drip.BloodMap.Resolution; // move down one texel at a time
				drip.NextDripTime += 1.0f / drip.DripSpeed;

				if( drip.CurrentUV.y < drip.StoppingUV.y ) // reached the end of the current triangle?
				{
					if( drip.NextTriangle != -1 && drip.CurrentIsland.ContainsTriangle( drip.NextTriangle ) ) // are we in a new triangle?
					{
						drip.DripLength -= ( Vector2.Distance( drip.StartingUV, drip.StoppingUV ) ); // remove the length simulated in previous triangles 
						drip.CurrentUV = drip.StoppingUV + Vector2.down / ( drip.BloodMap.Resolution * 3 ); // move the pixel a third of a texel down since it is on the triangle edge
						drip.StartingUV = drip.CurrentUV;
						drip.CurrentTriangle = drip.NextTriangle;
						GetNextTriangleForWallDrip( ref drip ); // finds the triangle if there is one, or sets the drip to evaporate once it has reached the stopping point

						activeWallDrips[i] = drip;
					}
					else
					{
						activeWallDrips.RemoveAt( i-- );
					}
				}
				else // no we're still in the current triangle
				{
					activeWallDrips[i] = drip;
				}
			}
		}
	}

	void LateUpdate()
	{
		int textureApplicationsCounter = TextureApplicationsPerFrame;
		while( textureApplicationsCounter > 0 )
		{
			BloodMapTexture minLastApplied = null;
			for( int i = 0; i < BloodMapTexture.Count; i++ ) // begin texture optimization process
			{
				BloodMapTexture tex = BloodMapTexture.GetBloodMapTextureByIndex( i );
				if( tex.Dirty )
				{
					if( minLastApplied == null || tex.LastApplied < minLastApplied.LastApplied )
						minLastApplied = tex;
				}
			}

			if( minLastApplied != null )
			{
				minLastApplied.ApplyTextureChanges();
				textureApplicationsCounter--;
			}
			else
				break;
		}
	}

	#region wall drips

	private struct WallDrip
	{
		public BloodMapUVHelper Helper;
		public UVIsland CurrentIsland;
		public BloodMapTexture BloodMap;

		public int CurrentTriangle;
		public int NextTriangle;
		
		public Vector2 StartingUV;
		public Vector2 CurrentUV;
		public Vector2 StoppingUV;

		public float DripLength;
		public float DripSpeed;
		public float NextDripTime;
	}
	
	[SerializeField] [Range( 0, 1 )] private float WallDripRateChance = 0.4f;
	[SerializeField] private int WallDripMinTexels = 20;
	[SerializeField] private int WallDripMaxTexels = 40;
	[SerializeField] private float WallDripMinSpeed = 12.0f;
	[SerializeField] private float WallDripMaxSpeed = 20.0f;
	[SerializeField] private float WallDripMaxDelay = 0.3f;
	[SerializeField] private int WallDripMinSkipTexels = 1;
	[SerializeField] private int WallDripMaxSkipTexels = 3;

	public int GetWallDripTexelSpread()
	{
		return Random.Range( WallDripMinSkipTexels + 1, WallDripMaxSkipTexels + 1 );
	}

	public bool AttemptSpawnWallDrip( BloodMapUVHelper helper, BloodMapTexture bloodMap, float stampHeight, int tri, Vector2 position )
	{
		if( helper == null || bloodMap == null )
			return false;

		float rand = Random.value;
		if( rand > WallDripRateChance )
			return false;

		float stampToBaseRatio = stampHeight / (float) BaseSizeForMultiplier;

		WallDrip drip = new WallDrip();
		drip.Helper = helper;
		drip.CurrentIsland = helper.GetUVIslandForTriangle( tri );
		drip.BloodMap = bloodMap;
		drip.CurrentTriangle = tri;
		drip.StartingUV = position;
		drip.CurrentUV = position;
		float dripLength = ( stampHeight * 0.5f + Random.Range( WallDripMinTexels, WallDripMaxTexels ) * stampToBaseRatio );
		drip.DripLength = dripLength * (1.0f / bloodMap.Resolution);
		drip.NextDripTime = Time.time + Random.Range( WallDripMinDelay, WallDripMaxDelay );
		drip.DripSpeed = Random.Range( WallDripMinSpeed, WallDripMaxSpeed );

		GetNextTriangleForWallDrip( ref drip ); // check to see if we're still in this triangle

		activeWallDrips.Add( drip );
		return true;
	}

	private void GetNextTriangleForWallDrip( ref WallDrip drip ) // this is incredibly messy
	{
		Vector2 p0 = drip.Helper.UVs[ drip.Helper.Triangles[ drip.CurrentTriangle * 3 + 0 ] ];
		Vector2 p1 = drip.Helper.UVs[ drip.Helper.Triangles[ drip.CurrentTriangle * 3 + 1 ] ];
		Vector2 p2 = drip.Helper.UVs[ drip.Helper.Triangles[ drip.CurrentTriangle * 3 + 2 ] ];

		Vector2 start = drip.CurrentUV;
		Vector2 end = drip.CurrentUV + Vector2.down * drip.DripLength;
		Vector2 result = Vector2.zero;

		if( BloodMapUtil.LineIntersectionTest2D( start, end, p0, p1, out result ) ) // check first edge (p0 and p1)
		{
			drip.StoppingUV = result;
			drip.NextTriangle = drip.Helper.TriLinks[ drip.CurrentTriangle ].Edge0;
		}
		else if( BloodMapUtil.LineIntersectionTest2D( start, end, p1, p2, out result ) ) // check second edge (p1 and p2)
		{
			drip.StoppingUV = result;
			drip.NextTriangle = drip.Helper.TriLinks[ drip.CurrentTriangle ].Edge1;
		}
		else if( BloodMapUtil.LineIntersectionTest2D( start, end, p2, p0, out result ) ) // check third edge (p2 and p0)
		{
			drip.StoppingUV = result;
			drip.NextTriangle = drip.Helper.TriLinks[ drip.CurrentTriangle ].Edge2;
		}
		else
		{
			drip.NextTriangle = -1;

			float texelSize = 1.0f / drip.BloodMap.Resolution;
			
			// if on the edge of the map, start minimizing the distance it needs to travel
			TriLink[] links = drip.Helper.TriLinks;
			float shortestEdgeDistance = float.MaxValue;
			if( links[ drip.CurrentTriangle ].Edge0 == -1 ) // edge is on UV island edge, inside ( p0, p1 )
			{
				Vector2 closestEdgePoint = BloodMapUtil.GetClosestPointOnLineSegment( p0, p1, drip.StartingUV );
				float poop = ( drip.StartingUV - closestEdgePoint ).magnitude;
				if( poop < shortestEdgeDistance )
					shortestEdgeDistance = poop;
			}
			if( links[ drip.CurrentTriangle ].Edge1 == -1 ) // edge is on UV island edge, inside ( p1, p2 )
			{
				Vector2 closestEdgePoint = BloodMapUtil.GetClosestPointOnLineSegment( p1, p2, drip.StartingUV );
				float poop = ( drip.StartingUV - closestEdgePoint ).magnitude;
				if( poop < shortestEdgeDistance )
					shortestEdgeDistance = poop;
			}
			if( links[ drip.CurrentTriangle ].Edge2 == -1 ) // edge is on UV island edge, inside ( p2, p0 )
			{
				Vector2 closestEdgePoint = BloodMapUtil.GetClosestPointOnLineSegment( p2, p0, drip.StartingUV );
				float poop = ( drip.StartingUV - closestEdgePoint ).magnitude;
				if( poop < shortestEdgeDistance )
					shortestEdgeDistance = poop;
			}

			if( shortestEdgeDistance < texelSize )
			{
				drip.StoppingUV = drip.StartingUV;
			}
			else
				drip.StoppingUV = end;
		}
	}

	#endregion

	#region ceiling drips

	[SerializeField] [Range( 0, 1 )] private float CeilingDripRateChance = 0.4f;

	public GameObject AttemptSpawnCeilingDrip( Vector3 position )
	{
		float rand = UnityEngine.Random.value;
		ceilingDrips.RemoveAll( d => d == null );
		if( rand > CeilingDripRateChance || ceilingDrips.Count >= 40 )
			return null;

		GameObject ceilingDrip = Instantiate( CeilingDripPrefab, position, Quaternion.identity ) as GameObject;
		ceilingDrips.Add( ceilingDrip );
		return ceilingDrip;
	}

	#endregion
	
	#region toxic effects
	public GameObject AttemptSpawnToxicEffect( Vector3 position )
	{
		toxicEffects.RemoveAll( e => e == null );
		if(  toxicEffects.Count >= 40 )
			return null;
		
		GameObject ceilingDrip = Instantiate( ToxicParticlePrefab, position, Quaternion.identity ) as GameObject;
		toxicEffects.Add( ceilingDrip );
		return ceilingDrip;
	}
	
	#endregion

	public GameObject SpawnCeilingDrop( Vector3 position )
	{
		return Instantiate( CeilingDripPrefab, position, Quaternion.identity ) as GameObject;
	}

}
