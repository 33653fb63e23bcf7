/*
 * Each Update adds speed to samplePos and places obj at the PlaygroundSpline's point for that
 * position, in the editor too.
 */
using UnityEngine;
using PlaygroundSplines;

[ExecuteInEditMode]
public class splineSample : MonoBehaviour {

    PlaygroundSpline spline;
    public Transform obj;
    public float samplePos;
    public float speed;
    public bool Step;

    void Update() {

        if (Step) {
            this.Step = false;
        }

        samplePos += speed;

        spline = this.GetComponent<PlaygroundSpline>();
        obj.transform.position = spline.GetPoint(samplePos);

    }
}
