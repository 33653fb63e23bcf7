/*
 * Ground spawnable that places a cocoon only into a floor corner. The baked test moves a point 1.1
 * above the hit toward nearby walls. It keeps the spot only when exactly one wall lies on each
 * horizontal axis, the space is free, and there is floor below. At runtime it also needs spacing
 * from other cocoons, rocks and bricks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CocoonSpawnable : MonoBehaviour, ISpawnable
{
	public GameObject SpawnableType
	{
		get
		{
			return base.gameObject;
		}
	}

	public string SpawnID
	{
		get
		{
			return base.gameObject.name;
		}
	}

	public bool AcceptableSpawntype(SpawnType type)
	{
		return type == SpawnType.Ground;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
	{
		return this.GetCorner(Position, Hit, Node, spawner);
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		// Only the position feeds the spacing check; a placement whose owner has no octree passes
		// without it.
		Vector3 a = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 positionInRoom = Spawn.GetPositionInRoom(G);
		PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;
		// The types and distances are passed as matching arrays: 20 for cocoons, 15 for rocks, 10
		// for bricks.
		return !(myOctree != null) || Spawn.Owner.HasSufficientSpace(positionInRoom, new Type[]
		{
			typeof(CocoonSpawnable),
			typeof(RockSpawnable),
			typeof(Brick_Controller)
		}, new float[]
		{
			20f,
			15f,
			10f
		});
	}

	public void StoreBakedData(List<ValidSpawn> Spawns)
	{
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}

	public ValidSpawn GetCorner(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
	{
		Vector3 point = Hit.point;
		// Rays start 1.1 above the floor hit, and both passes reach 1.5 units.
		Vector3 spawnPoint = point + Vector3.up * 1.1f;
		BarrelSpawn.RayCastHelper[] wallRays = new BarrelSpawn.RayCastHelper[]
		{
			new BarrelSpawn.RayCastHelper(new Ray(spawnPoint, Vector3.left)),
			new BarrelSpawn.RayCastHelper(new Ray(spawnPoint, Vector3.right)),
			new BarrelSpawn.RayCastHelper(new Ray(spawnPoint, Vector3.forward)),
			new BarrelSpawn.RayCastHelper(new Ray(spawnPoint, Vector3.back))
		};
		for (int i = 0; i < wallRays.Length; i++)
		{
			BarrelSpawn.RayCastHelper rayCastHelper = wallRays[i];
			bool rayHit = Physics.Raycast(rayCastHelper.myRay, out rayCastHelper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(new int[1]));
			if (rayHit)
			{
				MeshCollider meshCollider = rayCastHelper.myHit.collider as MeshCollider;
				if (meshCollider != null)
				{
					// Convex mesh colliders are not counted as walls; non-convex mesh colliders
					// and every other collider type are.
					if (!meshCollider.convex)
					{
						rayCastHelper.didHit = true;
					}
				}
				else
				{
					rayCastHelper.didHit = true;
				}
				if (rayCastHelper.didHit)
				{
					// The shift uses the wall ray's distance. For example, a wall distance of
					// 1.4 moves the point 0.4 along the ray.
					float distance = rayCastHelper.myHit.distance - 1f;
					// A wall nearer than 1 gives a negative shift, so a hit at 0.6 pushes the
					// point 0.4 away; each wall found leaves the point 1 unit from it.
					spawnPoint += distance * rayCastHelper.myRay.direction;
				}
				// Cleared so the second pass decides wall hits from scratch.
				rayCastHelper.didHit = false;
			}
		}
		// The second pass recasts all four rays from the adjusted point.
		for (int j = 0; j < wallRays.Length; j++)
		{
			BarrelSpawn.RayCastHelper rayCastHelper = wallRays[j];
			rayCastHelper.myRay.origin = spawnPoint;
			bool rayHit = Physics.Raycast(rayCastHelper.myRay, out rayCastHelper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(new int[1]));
			if (rayHit)
			{
				MeshCollider meshCollider = rayCastHelper.myHit.collider as MeshCollider;
				if (meshCollider != null)
				{
					if (!meshCollider.convex)
					{
						rayCastHelper.didHit = true;
					}
				}
				else
				{
					rayCastHelper.didHit = true;
				}
			}
		}
		// Exactly one of left/right and exactly one of forward/back must have hit: a corner, not
		// an open floor or a corridor.
		if (wallRays[0].didHit ^ wallRays[1].didHit && wallRays[2].didHit ^ wallRays[3].didHit)
		{
			// A capsule from 0.1 above to 0.2 below the point, radius 0.3, must overlap nothing on
			// any layer.
			bool blocked = Physics.CheckCapsule(spawnPoint + Vector3.up * 0.1f, spawnPoint + Vector3.down * 0.2f, 0.3f);
			if (blocked)
			{
				return null;
			}
			// A floor must lie within 1.4 units below the point, on the same mask as the wall
			// rays.
			bool floorBelow = Physics.Raycast(new Ray(spawnPoint, Vector3.down), 1.4f, Strafe_Utils.OnlyTheseLayers(new int[1]));
			if (!floorBelow)
			{
				return null;
			}
			// The -90° turn about X is applied to the identity rotation, and savedParams carries
			// the single value 1.
			return new ValidSpawn(this.SpawnableType, Quaternion.identity * Quaternion.AngleAxis(-90f, Vector3.right), spawnPoint, Node, spawner)
			{
				savedParams = new float[]
				{
					1f
				}
			};
		}
		else
		{
			return null;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
