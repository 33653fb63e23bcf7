/*
 * When a non-jumping Glutton2_Controller's root enters this trigger and its current path includes
 * this object's NodeLink2 start node, it is told to jump off facing EndPoint.
 */
using UnityEngine;
using UnityEngine.UI;
using Pathfinding;

public class GluttonJumpPoint : MonoBehaviour {

	public Transform EndPoint;

	private void OnTriggerEnter(Collider col) {
		Transform root = GetRoot(col.transform);
		Vector3 Direction = EndPoint.position - transform.position;
		Direction.y = 0;

		Glutton2_Controller gc = root.gameObject.GetComponent<Glutton2_Controller>();
		if (gc && !gc.IsJumping) {
			NodeLink2 nl = GetComponent<NodeLink2>();
			if (gc.Pathing.IsNodeIncludedInCurrentPath(nl.StartNodeConnection)) {
				gc.TryJumpOff(Direction);
			}
		} 
	}

	/// <summary>
	/// Climbs to the topmost ancestor, because the collider that entered may sit on a child.
	/// </summary>
	private Transform GetRoot(Transform tr) {
		while (tr.parent != null) {
			tr = tr.parent;
		}
		return tr;
	}
}
