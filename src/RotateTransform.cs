/*
 * Rotates the object every frame by Rotation, in degrees per second, about world or local axes
 * depending on Local. SpinDown eases the live speed to zero over 3 seconds, and SpinUp eases it
 * back to Rotation over 4.
 */
using UnityEngine;
using DG.Tweening;

public class RotateTransform : MonoBehaviour {
    public bool Local;
    public Vector3 Rotation = Vector3.zero;
    protected Vector3 CurrentRot;

	// Use this for initialization
	void Start () {
        CurrentRot = Rotation;
	}
	
	// Update is called once per frame
	void Update () {
	    if(!Local)
            transform.Rotate(CurrentRot * Time.deltaTime, Space.World);
        else
            transform.Rotate(CurrentRot * Time.deltaTime, Space.Self);
	}

    public void SpinDown() {
        Tween t = DOTween.To(() => CurrentRot, x => CurrentRot = x, Vector3.zero, 3);
    }

    public void SpinUp() {
        DOTween.To(() => CurrentRot, x => CurrentRot = x, Rotation, 4);
    }
}
