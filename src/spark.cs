using UnityEngine;

public class spark : MonoBehaviour {
	ScriptedMovement sm;
	ParticleEmitter pe;
	// Use this for initialization
	void Start () {
		sm = this.GetComponent<ScriptedMovement>();



	}
	
	// Update is called once per frame
	void Update () {
		// Sparks start once the playhead passes 1; emission is never switched off here.
		if (sm.getPlayhead() > 1) {
			this.GetComponent<ParticleEmitter>().emit = true;
				
								}

	}
}
