/*
 * Plays an intro video with its audio, then replaces the current scene with SceneToLoad after
 * TimeToLoad seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadGame : MonoBehaviour {

	public float TimeToLoad;
	public string SceneToLoad;
	public MovieTexture Video;

	protected bool Loading;

	public AudioSource audio;

	// Use this for initialization
	void Start () {
	
		Video.Play ();
		audio.Play ();

		vp_Timer.In (TimeToLoad, delegate 
			{
				SceneManager.LoadScene(SceneToLoad);
			});
	
	}
}
