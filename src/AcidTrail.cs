/*
 * Drops acid decals under an enemy whose behavior tree reports enough accumulated damage. A short
 * airborne spell marks a pending splat, which is stamped when the enemy lands. A running timer
 * separately stamps a trail at a fixed interval. Both paths share one downward ray stamp, which
 * clears the pending splat and the timer together.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class AcidTrail : MonoBehaviour {

    BehaviorTree tree;
    float trailTimer;
    bool splat;
    Enemy_Controller controller;
    float timeInAir;
    /// <summary>
    /// Seconds of trail time between stamps, counted only while accumulated damage is at least 10.
    /// </summary>
    public float trailFrequency = 2;

	// Use this for initialization
	void Start () {
        tree = GetComponent<BehaviorTree>();
        controller = GetComponent<Enemy_Controller>();
	}
	
	// Update is called once per frame
	void Update () {
        //are we grounded and still flying towards the player?
        float accumDamage = (float)tree.GetVariable("Damage Accum").GetValue();
        // A splat needs more than 0.1 s of continuous air time with at least 5 accumulated damage;
        // any grounded frame, or a frame below 5, resets the count.
        if (!splat && !controller.Grounded && accumDamage >= 5)
        {
            timeInAir += Time.deltaTime;
            if (timeInAir > 0.1f)
                splat = true;
        }
        else
            timeInAir = 0f;

        //not hitting the player?
        if (accumDamage >= 10)
            trailTimer += Time.deltaTime;

        //did we land?
        if ((splat && controller.Grounded) || trailTimer > trailFrequency)
        {
            Ray r = new Ray();
            if (splat)
                r = new Ray(transform.position + Vector3.up - transform.forward * 0.25f, -Vector3.up);
            else
                r = new Ray(transform.position + Vector3.up, -Vector3.up);
            BloodMapUtil.PlaceStampAtRay(r, BloodMapUtil.SplatSize._32, BloodMapPixel.Acid);
            splat = false;
            trailTimer = 0f;
        }

	}
}
