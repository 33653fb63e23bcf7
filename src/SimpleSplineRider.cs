/*
 * Moves the object along a spline at roughly constant world speed and turns it toward a point
 * slightly ahead on the spline.
 */
using UnityEngine;
using PlaygroundSplines;

public class SimpleSplineRider : MonoBehaviour {

	public float Speed;
	public SplineRider rider;
	public PlaygroundSpline spline;
	public float lookAheadPercentage;
	public float rotationSpeed;

	protected float percentage;
	protected float simpleDistance;
	protected float time;
	protected DG.Tweening.DOTweenPath path;

	// Use this for initialization
	void Start () 
	{
		// Approximates the spline's length by summing straight chords between samples 0.1 apart.
		for(float i = 0; i < .9; i += .1f)
		{
			simpleDistance += Vector3.Distance(spline.GetPoint(i), spline.GetPoint(i + .1f));
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		// time is normalized progress; Speed 5 on a length of 50 advances 0.1 per second, reaching
		// the end in 10 seconds.
		time += Time.deltaTime * (Speed / simpleDistance);
		time = Mathf.Clamp01(time);
		transform.position = spline.GetPoint(time);

		float lookt = time + lookAheadPercentage;
		lookt = Mathf.Clamp(lookt, 0, .9999f);
		Vector3 lookPoint = spline.GetPoint(lookt);

		Vector3 direction = lookPoint - transform.position;
		// Flattening y limits turning to yaw.
		direction.y = 0f;

		// rotationSpeed is in degrees per Update call, and turning stops at the end of the spline.
		if(direction != Vector3.zero && time < .9999f)
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction, Vector3.up), rotationSpeed);
	}


}
