using System.Collections.Generic;

using UnityEngine;

namespace Pathfinding.RVO {
/// <summary>
/// Different implementation of the RVO controller that includes gravity & wall avoidance
/// </summary>
public class RVO_Strafe : RVOController {
	public bool debug2;
	/// <summary>
	/// Keeps the agent on the ground under it and bends its desired velocity away from nearby
	/// obstacle edges, then turns the body towards its movement.
	/// </summary>
	public override void Update () {
		if (rvoAgent == null) {return;}
		// The transform was moved by something else since last frame, so the agent is snapped to
		// it instead of steering there.
		if (lastPosition != tr.position) {Teleport(tr.position);}
		if (lockWhenNotMoving) {locked = desiredVelocity == Vector3.zero;}

		UpdateAgentProperties();
		RaycastHit hit;
		Vector3 interpolatedPosition = rvoAgent.InterpolatedPosition;
		interpolatedPosition.y = adjustedY;
		// Casts down from half the agent height above its last ground height; with no mask or no
		// hit the height falls back to 0.
		if(mask != 0 && Physics.Raycast(interpolatedPosition + Vector3.up*height*0.5f, -Vector3.up, out hit, Mathf.Infinity, (int)mask)) {
			adjustedY = hit.point.y;
		}else{
			adjustedY = 0;
		}
		interpolatedPosition.y = adjustedY;
		rvoAgent.SetYPosition (adjustedY);


		Vector3 newPushAmount = Vector3.zero;
		if(wallAvoidFalloff > 0 && wallAvoidForce > 0) {
			List<Pathfinding.RVO.ObstacleVertex> NeighborObs = rvoAgent.NeighbourObstacles;
			if(NeighborObs != null) {
				foreach(Pathfinding.RVO.ObstacleVertex ob in NeighborObs) {
					Vector3 p1 = ob.position;
					Vector3 p2 = ob.next.position;
					// Holds the vector from the nearest point on the obstacle edge to the agent,
					// not the point itself; an edge whose nearest point is an end is skipped.
					Vector3 closestPoint = VectorMath.ClosestPointOnSegment(p1,p2,position);
					if(closestPoint == p1 || closestPoint == p2) {continue;}
					Vector3 closestPointInSegment = position-closestPoint;
					float distSquared = closestPointInSegment.sqrMagnitude;
					// Dividing by the squared length leaves a push of size 1/(distance*falloff)
					// pointing away from the wall: at distance 2 with falloff 1 the push is 0.5.
					closestPointInSegment /= (distSquared*wallAvoidFalloff);
					newPushAmount += closestPointInSegment;
				}
			}
		}
		// The push is scaled by wallAvoidForce only here, so the falloff shapes the curve and the
		// force sets its strength.
		rvoAgent.DesiredVelocity = (desiredVelocity+newPushAmount*wallAvoidForce);
		lastPosition = tr.position;


		Quaternion rot = Quaternion.identity;
		if(velocity != Vector3.zero) {
			rot = Quaternion.LookRotation(velocity);
		}else {
			rot = transform.rotation;
		}
		// Turn rate is capped once speed reaches 0.2, and a standing agent does not turn at all.
		transform.rotation = Quaternion.Lerp(transform.rotation, rot,Time.deltaTime*rotationSpeed*Mathf.Min(velocity.magnitude,0.2f));

	}
}
}
