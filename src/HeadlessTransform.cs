using System;
using UnityEngine;

[Serializable]
public class HeadlessTransform {
	public Vector3 position; //local space position
	public Quaternion rotation; //local space rotation

	/// <summary>
	/// Number of physics ticks spent moving from the previous point to this one.
	/// </summary>
	public int steps;//steps needed to get here

    /// <summary>
    /// for bools
    /// </summary>
    public bool requireActivation;//triggerzone activater will be able to push an event to
    public bool deleteAfterUse;

    public AudioSource audio;

    public HeadlessTransform() {
        position = new Vector3();
        rotation = Quaternion.identity;
        steps = 100;
        requireActivation = false;
        deleteAfterUse = false;
        audio = null;
    }

	public HeadlessTransform(Vector3 v, Quaternion q) {
		deepCopyPosition (v);
		deepCopyRotation (q);
		steps = 100;
        requireActivation = false;
        deleteAfterUse = false;
        audio = null;
    }

	public void deepCopyPosition(Vector3 v) {
		// Stores a new copy of the vector so this point does not share a value with the caller.
		position = new Vector3 (v.x, v.y, v.z);
	}

	public void deepCopyRotation(Quaternion q) {
		rotation = new Quaternion (q.x, q.y, q.z, q.w);
	}

}
