/*
 * Plays each listed particle system once when the clock passes its StartTime. The clock is a
 * Cutscene's running time if one was found at Start, otherwise time counted up since Start.
 */
using System;
using UnityEngine;
using CinemaDirector;

public class GibBlaster : MonoBehaviour {
    public GibFiring[] ParticleBlasters;

    protected float starttime;
    protected Cutscene cutscene;
	// Use this for initialization
	void Start () {
        starttime = 0;
        cutscene = FindObjectOfType<Cutscene>();
	}
	
	// Update is called once per frame
	void Update () {
        if (cutscene == null)
        {
            starttime += Time.deltaTime;
        }

        if (cutscene != null)
            starttime = cutscene.RunningTime;

        for (int i = 0; i < ParticleBlasters.Length; i++)
        {
            // played keeps each system from being restarted on later frames.
            if (!ParticleBlasters[i].played && ParticleBlasters[i].StartTime < starttime)
            {
                ParticleBlasters[i].ParticleSystem.Play();
                ParticleBlasters[i].played = true;
            }
        }

	}
    [Serializable]
    public class GibFiring
    {
        public float StartTime;
        public ParticleSystem ParticleSystem;
        [HideInInspector]
        public bool played;
    }
}
