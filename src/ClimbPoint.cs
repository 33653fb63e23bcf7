/*
 * Starts a ladder climb toward TargetClimbPoint when a climbing-capable actor's root enters this
 * trigger, but only if its current path uses this point's node link.
 */
using UnityEngine;

public class ClimbPoint : MonoBehaviour 
{
	[SerializeField]
	public ClimbPoint TargetClimbPoint;

	[SerializeField]
	public Transform BeginningOrientation;

	void OnTriggerEnter(Collider col)
	{
		Transform parentTransform = col.transform.root;
		IClimbableActor character = parentTransform.GetComponent<IClimbableActor>();
		if(character != null && !character.IsClimbing)
		{
			// Assumes the actor's root also carries an Enemy_Path and that this object carries a
			// NodeLink2.
			Enemy_Path enemy = parentTransform.GetComponent<Enemy_Path>();
			Pathfinding.NodeLink2 nodeLink = GetComponent<Pathfinding.NodeLink2>();

			int startIndex = enemy.GetIndexOfNodeInCurrentPath(nodeLink.StartNodeConnection);
			int endIndex = enemy.GetIndexOfNodeInCurrentPath(nodeLink.EndNodeConnection);

			// Both link ends must be in the path, and the end may not come before the start. An
			// actor crossing the link in reverse, or just passing by, is ignored.
			if(startIndex == -1 || endIndex == -1 || endIndex < startIndex)
			{
				return;
			}

			character.ClimbLadder(this, TargetClimbPoint);
		}
	}
}
