/*
 * Records a spawn point found for a spawner. The position is kept in the local space of the
 * spawner's node, so it can be turned back into world space after the node moves or turns.
 */
using UnityEngine;
using System;

[Serializable]
public class ValidSpawn {
	public Quaternion Rotation;
	public Vector3 Position;

	public LevelSection mySection;

	public Spawner1 MySpawner;

	[SerializeField]
	public float[] savedParams;

	/// <summary>
	/// These fields are not serialized.
	/// </summary>
	[NonSerialized]
	public bool Visualize;

	[NonSerialized]
	public GameObject VisualizedObject;

	public ValidSpawn( GameObject objectType, Quaternion WorldSpaceRotation, Vector3 WorldSpacePosition, LevelNode1 owner, Spawner1 spawner) {

		MySpawner = spawner;
		Rotation = WorldSpaceRotation;

		// Storing the position in node-local space lets GetPositionInRoom follow the node wherever
		// it ends up.
		Position = ( MySpawner.MyNode.transform.InverseTransformPoint( WorldSpacePosition ) );

	}

	public ValidSpawn( Quaternion WorldSpaceRotation, Vector3 WorldSpacePosition, Spawner1 spawner) {

		MySpawner = spawner;
		Rotation = WorldSpaceRotation;

		Position = ( MySpawner.MyNode.transform.InverseTransformPoint( WorldSpacePosition ) );

	}

	public GameObject ObjectType {
		get {
			return MySpawner.ObjectToSpawn;
		}
	}

	public LevelNode1 Owner {
		get {
			return MySpawner.MyNode;
		}
	}

	public Vector3 GetPositionInRoom( GameObject g ) {

		Vector3 pos = Owner.transform.TransformPoint( Position );

		return pos;
	}

	public Vector3 GetPositionInRoom() {

		Vector3 pos = Owner.transform.TransformPoint( Position );

		return pos;
	}

	public Quaternion GetRotationInRoom() {
		// The rotation was stored in world space. It is corrected by how far the node has turned
		// since myInitialRot; for example, a node now yawed 90 degrees more turns the spawn 90
		// degrees too.
		Quaternion OffsetRot = Owner.transform.rotation * Quaternion.Inverse( MySpawner.MyNode.myInitialRot );

		Quaternion Final = OffsetRot * Rotation;

		return Final;
	}
}
