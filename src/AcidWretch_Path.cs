/*
 * Follows a vector path for the acid wretch, turning it into a velocity with a vertical offset and
 * a lookahead that shrinks with distance from the path. CalculatePathingVelocity advances past
 * close waypoints, asks CalculateTargetPoint for a point ahead on the current segment, and returns
 * a speed along the body's facing.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;
using BehaviorDesigner.Runtime.Tasks;

public class AcidWretch_Path : Enemy_Path
{
    public float verticalOffset;

	protected override Vector3 CalculatePathingVelocity(Vector3 currentPosition)
	{
		if (path == null || path.vectorPath == null || path.vectorPath.Count == 0)
		{
			return Vector3.zero;
		}
		// Waypoint distances are measured from a point verticalOffset above the body.
		currentPosition += Vector3.up * verticalOffset;
		List<Vector3> vectorPath = path.vectorPath;
		if (vectorPath.Count == 1)
		{
			// A one-point path gets the current position inserted in front of it so that a segment
			// exists; this edits the path's own list.
			vectorPath.Insert(0, currentPosition);
		}
		if (currentWaypointIndex >= vectorPath.Count)
		{
			currentWaypointIndex = vectorPath.Count - 1;
		}
        // The index is kept in [1, Count - 1] so that a previous waypoint always exists.
        if(currentWaypointIndex <= 1)
        {
            currentWaypointIndex = 1;
        }
		while (true)
		{
			// Skips waypoints closer than pickNextWaypointDist, stopping at the last one.
			if (currentWaypointIndex < vectorPath.Count - 1)
			{
				float calculus = (vectorPath[currentWaypointIndex] - currentPosition).sqrMagnitude;
				if (calculus < pickNextWaypointDist * pickNextWaypointDist)
				{
					lastFoundWaypointPosition = currentPosition;
					lastFoundWaypointTime = Time.time;
					currentWaypointIndex++;
					continue;
				}
			}
			break;
		}
		Vector3 dir = vectorPath[currentWaypointIndex] - vectorPath[currentWaypointIndex - 1];
		Vector3 tgt = CalculateTargetPoint(currentPosition, vectorPath[currentWaypointIndex - 1], vectorPath[currentWaypointIndex]);
		dir = tgt - currentPosition;
		float magn = dir.magnitude;
		float slowdown = Mathf.Clamp01(magn / slowdownDistance);
		targetDirection = dir;
		targetPoint = tgt;
		// On the last segment within endReachedDistance, OnTargetReached fires once and movement
		// stops.
		if (currentWaypointIndex == vectorPath.Count - 1 && magn <= endReachedDistance)
		{
			if (!targetReached)
			{
				targetReached = true;
				OnTargetReached();
			}
			return Vector3.zero;
		}
		Vector3 forward = tr.forward;
		float dot = Vector3.Dot(dir.normalized, forward);
		// Speed drops as the target turns away from the facing, with minMoveScale as the floor,
		// and eases with slowdown; the clamp caps one frame's travel at half the remaining
		// distance.
		float speed = this.speed * Mathf.Max(dot, minMoveScale) * slowdown;
		if (Time.deltaTime > 0f)
		{
			speed = Mathf.Clamp(speed, 0f, magn / (Time.deltaTime * 2f));
		}
		return forward * speed;
	}

	/// <summary>
	/// Projects p onto a→b as a factor, then looks ahead by forwardLook minus p's distance from the
	/// line. For example, with a 10-unit segment, p at factor 0.2 and 1 unit off the line, and
	/// forwardLook 4, the lookahead is 3, which adds 0.3 and gives 0.5, the midpoint. A zero-length
	/// segment returns a.
	/// </summary>
	protected override Vector3 CalculateTargetPoint(Vector3 p, Vector3 a, Vector3 b)
	{
		float magnitude = (a - b).magnitude;
		if (magnitude == 0f)
		{
			return a;
		}
		float factor = Mathf.Clamp01(VectorMath.ClosestPointOnLineFactor(a, b, p));
		Vector3 closestPointOnLine = (b - a) * factor + a;
		float distanceFromLine = (closestPointOnLine - p).magnitude;
		float forwardLook = Mathf.Clamp(this.forwardLook - distanceFromLine, 0f, this.forwardLook);
		float durationFactor = forwardLook / magnitude;
		durationFactor = Mathf.Clamp(durationFactor + factor, 0f, 1f);
		return (b - a) * durationFactor + a;
	}
}
