/*
 * Turns a server prop into a wrecked version, either when its health handler reports death or when
 * it first comes to rest tipped over. In both cases the intact Server object is swapped for a
 * damage model and the rigidbody gets a small upward kick; only death also explodes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IcarusServer : MonoBehaviour {

	private Rigidbody myRB;
	private HealthHandler myHealth;
	private Exploder myExploder;

	private AudioSource myAudio;

	public GameObject Screen;
	public GameObject Server;

	public List<GameObject> DamageModel;

	public float ChanceToStayOn = 0.5f;

	bool finishedSleeping;

	void Start () {
		myRB = GetComponent<Rigidbody>();
		myHealth = HealthHandler.getHandler( gameObject );
		myHealth.DiedCallbacks += Death;
		myExploder = GetComponent<Exploder>();
		myAudio = GetComponent<AudioSource>();
	}
	
	void Update () {
		// The standing check runs once, on the first frame the rigidbody is asleep.
		if(!finishedSleeping && myRB != null && myRB.IsSleeping()){
			CheckStanding ();
		}
	}

	void CheckStanding(){
		finishedSleeping = true;
		// transform.up and Vector3.up are unit vectors, so a distance of 0.1 is a tilt of about
		// 5.7 degrees.
		if (Vector3.Distance (transform.up, Vector3.up) > 0.1f) {
			Destroy (myAudio);
			Screen.SetActive (false);
			SwitchToDeath ();
			// Unsubscribing keeps a later death from exploding an already wrecked server.
			myHealth.DiedCallbacks -= Death;
		}
	}

	void Death(){
		finishedSleeping = true;
		myExploder.Explode();
		if( myAudio != null ){
			Destroy (myAudio);
		}
		Screen.SetActive (false);
		SwitchToDeath ();
	}
	void SwitchToDeath(){
		Destroy (Server);
		GameObject g = Instantiate( DamageModel.RandomObject(), Vector3.zero, Quaternion.Euler(new Vector3(-90,0,0))) as GameObject;
		g.transform.parent = transform;
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.Euler(new Vector3(-90,0,0));
		g.transform.localScale = Vector3.one;
		if( myRB != null ){
			// Upward speed is random between 0 and 3.
			myRB.velocity = Vector3.up * 3.0f * Random.value;
		}
	}
}
