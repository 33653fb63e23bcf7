/*
 * Moves the object back and forth between its start position and that position plus (x, y, z).
 * Each leg takes NumberOfSteps physics steps, with either linear or curve-shaped easing.
 */
using UnityEngine;

public class Float_Advanced : MonoBehaviour {
	
	public int NumberOfSteps = 100;
	
	public float x;
	public float y;
	public float z;
	
	public float phase_0_360;

	public bool linear;
	
	private int currentStep;
	
	private bool up = true;
	
	public AnimationCurve curve;
	
	private Vector3 startPoint;
	private Vector3 endPoint;
	
	
	// Use this for initialization
	void Start () 
	{
		startPoint = new Vector3(transform.position.x,
		                         transform.position.y,
		                         transform.position.z);
		endPoint = new Vector3(startPoint.x + x,
		                       startPoint.y + y,
		                       startPoint.z + z);
		
		// The phase maps onto the cycle: 0 to 180 is the outward leg and anything above 180 is the
		// return leg. For example, phase 270 with 100 steps starts at step 50, heading back.
		phase_0_360 = phase_0_360 % 360;
		if (phase_0_360 > 180) 
		{
			phase_0_360 -= 180;
			up = false;	
		}
		float percent = phase_0_360 / 180;
		currentStep = (int) (percent * NumberOfSteps);
		
	}
	
	void FixedUpdate () 
	{
		if (up) currentStep++;		
		if (!up) currentStep--;
		
		if (!linear)
		{
			// The curve is sampled at step divided by NumberOfSteps, between 0 and 1. Its output
			// is the blend, and Vector3.Lerp clamps that between the two points.
			transform.position = Vector3.Lerp(startPoint,
			                               endPoint,
			                               curve.Evaluate((float)currentStep/(float)NumberOfSteps));
		}
		if (linear)
		{
			transform.position = Vector3.Lerp(startPoint,
			                               endPoint,
			                               (float)currentStep/(float)NumberOfSteps);			
		}
		
		// Direction reverses at each end, after the step reaches exactly NumberOfSteps or 0.
		if (currentStep >= NumberOfSteps) up = false;	
		if (currentStep <= 0) up = true;
		
		
	}	
	
}
