/*
 * Picks a spawn spot by trying GetCorner, then FindEdge, then FindWall, and returns the first
 * non-null ValidSpawn, or null if all three fail. FindWall fires four horizontal probes from 1.1
 * units above the hit point and shifts the probe point so it ends 1 unit from each wall it hits.
 * It then probes again from the shifted point and accepts the spot only when exactly one direction
 * hits. The spot must also be free of overlapping colliders, have world ground just below, and
 * have no PainTouch or DynamicWater trigger beneath it.
 */
using System;
using System.Linq;
using UnityEngine;

public class ToxicSpawn : BarrelSpawn{
		/// <summary>
		/// Order sets priority: a corner result wins over an edge, and an edge over a wall, because
		/// each later test runs only when the earlier ones return null.
		/// </summary>
		public override ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner){
			ValidSpawn test;
			test = GetCorner(Position, Hit, Node, spawner);
			if(test != null){
				return test;
            }
			test = FindEdge(Position, Hit, Node, spawner);
			if(test != null){
				return test;
            }
			test = FindWall(Position, Hit, Node, spawner);
			if(test != null){
				return test;
			}
			return null;
		}
		
		public virtual ValidSpawn FindWall(Vector3 Position,RaycastHit Hit, LevelNode1 Node, Spawner1 spawner){
			Vector3 probePos = Hit.point + Vector3.up*1.1f;
			Vector3 ProbePosIfChanged = probePos;
			RayCastHelper[] rayCasts = new[]{
			new RayCastHelper(new Ray(probePos, Vector3.left)),
			new RayCastHelper(new Ray(probePos, Vector3.right)),
			new RayCastHelper(new Ray(probePos, Vector3.forward)),
			new RayCastHelper(new Ray(probePos, Vector3.back))
			};
			
			//Phase 1
			//Fire our probes into the level to see which fire hit
			foreach(var raycast in rayCasts){
				// A hit counts only if the surface does not break the height-variance test; a mesh
				// collider must also be non-convex.
				if(Physics.Raycast(raycast.myRay, out raycast.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))){
					var meshcol = raycast.myHit.collider as MeshCollider;
					if(meshcol != null){
						if(!meshcol.convex && !Spawner1.DoesSurfaceBreakHeightVariance(raycast.myHit, raycast.myRay.origin, 0.2f, 0.5f)){
							raycast.didHit = true;
						}
					}
					else if(!Spawner1.DoesSurfaceBreakHeightVariance(raycast.myHit, raycast.myRay.origin, 0.2f, 0.5f)){
						raycast.didHit = true;
					}
					
					if(raycast.didHit){
						// Moves the probe so it ends 1 unit from the wall: a hit at 1.3 gives dist
						// 0.3 and moves it 0.3 toward the wall, while a hit at 0.6 gives -0.4 and
						// moves it away. Hits in several directions add up.
						float dist = (raycast.myHit.distance - 1);
						ProbePosIfChanged = ProbePosIfChanged + dist * raycast.myRay.direction;
					}
					// Cleared so that the count after phase 2 reflects only phase-2 hits.
					raycast.didHit = false;
				}
			}
			
			//Phase 2
			//If we did hit something, try again, finding the distance but putting the raycasts on the wall
			foreach(var raycast in rayCasts)
			{
				// Each ray is re-aimed from the shifted point; didHit is set here only by this
				// second pass.
				raycast.myRay.origin = ProbePosIfChanged;
				if(Physics.Raycast(raycast.myRay, out raycast.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))){
					var meshcol = raycast.myHit.collider as MeshCollider;
					if(meshcol != null){
						if(!meshcol.convex && !Spawner1.DoesSurfaceBreakHeightVariance(raycast.myHit, raycast.myRay.origin, 0.2f, 0.5f)){
							raycast.didHit = true;
						}
					}
					else if(!Spawner1.DoesSurfaceBreakHeightVariance(raycast.myHit, raycast.myRay.origin, 0.2f, 0.5f)){
						raycast.didHit = true;
					}
				}
			}
			
			//if only 1 hit the level, we're on a correct surface
			if(rayCasts.Where(b=>b.didHit == true).Count() == 1)
			{
				// Exactly one hit means the point is against a single wall. A 0.2-radius capsule
				// spanning 0.1 above and below it rejects the spot if it overlaps any collider on
				// any layer.
				if(Physics.CheckCapsule(ProbePosIfChanged + Vector3.up*0.1f, ProbePosIfChanged+Vector3.down*0.1f, 0.2f))
				{
					return null;
				}
				
				// Needs world geometry within 1.4 units straight down, or the spot is floating.
				if(!Physics.Raycast(new Ray(ProbePosIfChanged, Vector3.down), 1.4f , Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
				{
					return null;
				}
				
				RaycastHit hit2;
				// Casts down from 3 units up, offset by the surface normal, including triggers;
				// only the first thing hit is checked against the hazard and water components.
				if(Physics.Raycast(new Ray(ProbePosIfChanged+Hit.normal+Vector3.up*3f, Vector3.down), out hit2, 10f,Strafe_Utils.AllLayersExcept(),QueryTriggerInteraction.Collide))
				{
					if(hit2.collider.isTrigger)
					{
						if(hit2.collider.GetComponent<PainTouch>() != null)
						{
							return null;
						}
						else if(hit2.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
						{
							return null;
						}
					}
				}
				
				return new ValidSpawn(SpawnableType, //Object
				Quaternion.identity, // Rotation
				ProbePosIfChanged,//WorldPos
				Node,
				spawner) {savedParams = new float[]{1f}
				};
			}
			
			return null;
		}
	}
