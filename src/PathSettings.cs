/*
 * Holds a Pathfinding RecastGraph settings value serialized for the inspector.
 */
using UnityEngine;

public class PathSettings : MonoBehaviour {

	public Pathfinding.RecastGraph RecastGraphSettings;

}
