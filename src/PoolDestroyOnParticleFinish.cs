/*
 * Each frame, once the particle system, assigned or found on this object in Start, has stopped,
 * hands the object to vp_Utility.Destroy.
 */
using UnityEngine;

public class PoolDestroyOnParticleFinish : MonoBehaviour {
    public ParticleSystem System;

	void Start () {
        if (System == null)
        {
            System = GetComponent<ParticleSystem>();
        }

	}
	
	// Update is called once per frame
	void Update () {
        if(System.isStopped)
        {
            vp_Utility.Destroy(gameObject);
        }
	}
}
