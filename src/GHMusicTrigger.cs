/*
 * Queues its clip on GoingHome and destroys itself, either when a Player-tagged root enters the
 * trigger or when ForceTrigger is called.
 */
using UnityEngine;

public class GHMusicTrigger : MonoBehaviour {

	public AudioClip Music;

	void Start()
	{
		if (transform.childCount > 0) Destroy (transform.GetChild (0).gameObject);
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.transform.root.tag == "Player") 
		{
			GoingHome.TheGoingHome.AddSongToQueue (Music);
			Destroy (gameObject);
		}
	}

	public void ForceTrigger()
	{
		GoingHome.TheGoingHome.AddSongToQueue (Music);
		Destroy (gameObject);
	}
}
