/*
 * Part of a spawner that places ObjectToSpawn on level geometry; this part holds the probe and
 * physics-test helpers. SpawnProbe ties an axis direction to a spawn type through
 * ConvertToSpawnType, and buildProbes keeps only the probes whose type the object's ISpawnable
 * accepts. Fire casts along the probe's direction to find a surface; the zero-direction probe
 * instead succeeds when a sphere around the point is empty. The static helpers test the
 * surroundings: a fan of rays turned about an axis, and four offset rays that check whether nearby
 * ground or wall strays too far from a reference height or plane. BakeSpawns drains the
 * BakingSpawns enumerator synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

public partial class Spawner1 : MonoBehaviour {


	public GameObject ObjectToSpawn;
	public LevelNode1 MyNode;
	[HideInInspector]
	public LevelNodeSectionBuilder MySectionBuilder;
	public bool ShowSpawnList=false;
	public bool NeverPicked=true;
	public float Spacing=1; 	
	public Vector3 OffSet=new Vector3(0,0,0);
	public float StorageThreshold=1;
	public float MonsterClosetSpacing=1;
	public float MonsterClosetStorageThreshold=1;
	[HideInInspector]
	public List<ValidSpawn> AllSpawns=new List<ValidSpawn> ();
	[SerializeField]
	public List<Serializable.SerializableList> spawnsBySector = new List<Serializable.SerializableList> ();

	public class SpawnProbe{
		/// <summary>
		/// One of the six unit axes, or zero for an air probe.
		/// </summary>
		public Vector3 Dir;	
		public SpawnProbe(Vector3 dir){
			this.Dir = dir;
		}
		public bool PerformBaseTest(ISpawnable s){
			return s.AcceptableSpawntype(ConvertToSpawnType(Dir));
		}
		/// <summary>
		/// With a direction, returns true when a ray hits within Spaceing, and Hit holds that hit.
		/// With zero, Hit is left default and true means nothing overlaps a sphere of radius
		/// Spaceing at Point.
		/// </summary>
		public bool Fire(Vector3 Point,out RaycastHit Hit,float Spaceing){
			if (Dir != Vector3.zero) {
				Ray Rayo = new Ray (Point, Dir);
				if (Physics.Raycast (Rayo, out Hit, Spaceing)) {
					return true;
				}
				return false;
			} else {
				Hit = new RaycastHit ();
				if (Physics.CheckSphere (Point, Spaceing)) {
					return false;
				} else {
					return true;
				}
			}
		}
	}

	public class ProgressReporter{
		public float steps;
		public float totalSteps;
		protected Spawner1 spawner;
		protected float Max;
		public ProgressReporter(Spawner1 Spawner){
			this.spawner = Spawner;
			BoxCollider col = spawner.MyNode.GetComponent<BoxCollider> ();
			if (col != null) {
				Bounds bounds = spawner.MyNode.GetComponent<BoxCollider> ().bounds;
				// totalSteps is the node box's width along x divided by Spacing. For example, a
				// width of 20 with Spacing 0.5 gives 40. Without a BoxCollider both values are 1.
				Max = bounds.max.x - bounds.min.x;
				totalSteps=Max / spawner.Spacing;
			} else {
				Max = 1;
				totalSteps = 1; 
			}



		}
		public float getProgress(){
			// steps is advanced from outside this class; the result is the fraction done.
			return steps / totalSteps;
		}
	}

	/// <summary>
	/// Tests in the order up, down, left, right, forward, back, zero, so accepted probes keep that
	/// order in the list.
	/// </summary>
	protected List<Spawner1.SpawnProbe> buildProbes(){
		List<Spawner1.SpawnProbe> retList = new List<Spawner1.SpawnProbe> ();


		Spawner1.SpawnProbe up=new Spawner1.SpawnProbe( Vector3.up );
		if (up.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (up);
		}

		Spawner1.SpawnProbe down=new Spawner1.SpawnProbe ( Vector3.down );
		if (down.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (down);
		}

		Spawner1.SpawnProbe left=new Spawner1.SpawnProbe ( Vector3.left );
		if (left.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (left);
		}

		SpawnProbe right = new SpawnProbe (Vector3.right);
		if (right.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (right);
		}

		SpawnProbe forward=new SpawnProbe ( Vector3.forward );
		if (forward.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (forward);
		}

		SpawnProbe backward=new SpawnProbe ( Vector3.back );
		if (backward.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (backward);
		}

		SpawnProbe zero=new SpawnProbe (Vector3.zero);
		if (zero.PerformBaseTest (ObjectToSpawn.GetComponent (typeof(ISpawnable)) as ISpawnable)) {
			retList.Add (zero);
		}


		return retList;
	}





	public static Vector3 RotateVectorLocal(Vector3 dirIn, Vector3 up, float angle, Vector3 axis )
	{
		// Turns forward to face dirIn with world up, then rotates it by angle about axis in that
		// frame. For example, dirIn forward, angle 90 and axis up give right.
		return Quaternion.LookRotation (dirIn, Vector3.up) * Quaternion.AngleAxis (angle, axis) * Vector3.forward;
	}



	public static SpawnType ConvertToSpawnType(Vector3 Dir){
		// Rounding lets near-axis vectors count. For example, (0.98, 0.1, 0) becomes right, which
		// is a Wall.
		Dir = new Vector3(Mathf.Round(Dir.x),Mathf.Round(Dir.y),Mathf.Round(Dir.z));
		if (Dir == Vector3.forward || Dir == Vector3.left || Dir == Vector3.right || Dir == Vector3.back) {
			return SpawnType.Wall;
		}
		if (Dir == Vector3.up) {
			return SpawnType.Ceil;
		}
		if (Dir == Vector3.down) {
			return SpawnType.Ground;
		}
		if (Dir == Vector3.zero) {
			return SpawnType.Air;
		}
		// Any other vector, for example (0.6, 0.6, 0), which rounds to (1, 1, 0), gives Error.
		Debug.Log ("A dir vector should be a basic vector3 direction or lack of direction\n I think you are passing the wrong thing");
		return SpawnType.Error;
	}

	public static LevelSection.SectionType GetSectionType(LevelNode1 Node,ValidSpawn ExampleSpawn){
		LevelNodeSectionBuilder MyBuilder = Node.GetComponentInChildren<LevelNodeSectionBuilder> ();
		foreach (LevelSection sec in MyBuilder.Sections) {
			if (sec.CubeSet == null) {
				continue;
			}
			// Samples a point 0.51 along the spawn's local forward and 0.51 along its local up
			// from its room position. The first section whose CubeSet contains the FloodFillCube
			// at that point supplies the type; Error if none does.
			if (sec.CubeSet.Contains(new BFS.FloodFillCube(ExampleSpawn.GetPositionInRoom()+ExampleSpawn.Rotation*(Vector3.forward *.51f)+ExampleSpawn.Rotation*(Vector3.up*.51f)))){
				return sec.MyType;
			}
		}
		return LevelSection.SectionType.Error;
	}



	public void BakeSpawns(bool ShowMyProgress=true){
		IEnumerator baking = BakingSpawns (ShowMyProgress);
		// Runs the whole baking enumerator in the calling frame, blocking until it finishes.
		while (baking.MoveNext ()) {
			//synchronosly wait for this spawn to bake
		}
		Debug.Log ("BakeComplete");
	}
	void Start(){
	}






	public static RaycastHit[] UmbrellaCollisionTest(Vector3 FirePosition,Vector3 Angle,Vector3 SpinAxis, float distance,int DegreesBetweenRays, int collisionMask){//returns empty RaycastHits if no hit
		Ray r=new Ray ();
		r.origin = FirePosition;
		r.direction = Angle;
		RaycastHit h;
		// Integer division. For example, a step of 30 gives 12 rays; a step of 7 gives 51 rays
		// covering 357 degrees; 0 throws. The direction is rotated before each cast, so the first
		// ray is Angle already turned one step.
		int numTests = 360 / DegreesBetweenRays;
		RaycastHit[] AllHits = new RaycastHit[numTests];
		for (int i = 0; i < AllHits.Length; i++) {
			r.direction = Quaternion.AngleAxis (DegreesBetweenRays, SpinAxis)*r.direction;
			if (Physics.Raycast (r, out h, distance,collisionMask)) {
				AllHits [i] = h;
			} else {
				// Misses are stored as default hits, whose collider is null.
				AllHits [i] = new RaycastHit ();
			}
		}
		return AllHits;
	}







	public static bool DoesGroundBreakHeightVariance(Vector3 middleHitPoint,float fireHeight,float radius,float varianceThreshold){
		// Four rays point straight down from fireHeight above points offset by radius along world
		// x and z.
		Ray[] tests = new Ray[]{
			new Ray(middleHitPoint+new Vector3(radius,fireHeight,0),Vector3.down),
			new Ray(middleHitPoint+new Vector3(-radius,fireHeight,0),Vector3.down),
			new Ray(middleHitPoint+new Vector3(0,fireHeight,radius),Vector3.down),
			new Ray(middleHitPoint+new Vector3(0,fireHeight,-radius),Vector3.down),
		};
		for (int i = 0; i < tests.Length; i++) {
			RaycastHit hit;
			if (Physics.Raycast(tests[i],out hit)){
				// For example, with a threshold of 0.5, ground found 0.7 above or below the middle
				// hit counts as broken, as does a ray that finds no ground.
				if (Mathf.Abs(hit.point.y-middleHitPoint.y)>varianceThreshold){
					return true;
				}
			}
			else{
				//there is no ground
				return true;
			}
		}
		return false;
	}

	public static bool DoesSurfaceBreakHeightVariance(RaycastHit middleHit,Vector3 firePos,float radius = 1f,float varianceThreshold = .5f){
		Vector3 dirToStart=(middleHit.point-firePos).normalized;
		// Builds two axes in the surface plane from the normal's look rotation, so the four rays
		// run parallel to firePos-to-hit and are offset across the surface.
		Quaternion localRotation = Quaternion.LookRotation (middleHit.normal,Vector3.up);
		Vector3 radialIndependant = localRotation *Vector3.up;
		Vector3 radialDependant = localRotation *Vector3.left;
		Plane plane = new Plane( middleHit.normal,middleHit.point);
		Ray[] tests = new Ray[]{
			new Ray(firePos+radialIndependant*radius,dirToStart),
			new Ray(firePos+radialIndependant*-radius,dirToStart),
			new Ray(firePos+radialDependant*radius,dirToStart),
			new Ray(firePos+radialDependant*-radius,dirToStart),
		};
		for (int i = 0; i < tests.Length; i++) {
			RaycastHit hit;
			if (Physics.Raycast(tests[i],out hit)){
				// Compares by distance to the plane through the middle hit, not by world height. A
				// miss also counts as broken.
				if (Mathf.Abs(plane.GetDistanceToPoint(hit.point))>varianceThreshold){
					return true;
				}
			}
			else{
				//there is no wall
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same test as the overload above, taking a surface normal and centre point instead of a
	/// RaycastHit, with no default radius or threshold.
	/// </summary>
	public static bool DoesSurfaceBreakHeightVariance(Vector3 SurfaceNormal,Vector3 SurfaceCenterPoint,Vector3 firePos,float radius,float varianceThreshold){
		Vector3 dirToStart=(SurfaceCenterPoint-firePos).normalized;
		Quaternion localRotation = Quaternion.LookRotation (SurfaceNormal,Vector3.up);
		Vector3 radialIndependant = localRotation *Vector3.up;
		Vector3 radialDependant = localRotation *Vector3.left;
		Vector3 radialReference = localRotation *Vector3.forward;
		Plane plane = new Plane( SurfaceNormal,SurfaceCenterPoint);
		Ray[] tests = new Ray[]{
			new Ray(firePos+radialIndependant*radius,dirToStart),
			new Ray(firePos+radialIndependant*-radius,dirToStart),
			new Ray(firePos+radialDependant*radius,dirToStart),
			new Ray(firePos+radialDependant*-radius,dirToStart),
		};
		for (int i = 0; i < tests.Length; i++) {
			RaycastHit hit;
			if (Physics.Raycast(tests[i],out hit)){
				if (Mathf.Abs(plane.GetDistanceToPoint(hit.point))>varianceThreshold){
					return true;
				}
			}
			else{
				//there is no wall
				return true;
			}
		}
		return false;
	}



}
