using UnityEngine;

/// <summary>
/// Loops the renderer's movie texture; Space toggles it between playing and stopped.
/// </summary>
public class PlayMovie : MonoBehaviour {
    public bool AutoPlay;

	// Use this for initialization
	void Start () {
        ((MovieTexture)GetComponent<Renderer>().material.mainTexture).loop = true;
        // Without AutoPlay the movie waits for Space.
        if (AutoPlay)
        {
            ((MovieTexture)GetComponent<Renderer>().material.mainTexture).Play();
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Stop is used instead of Pause, so the next Play may start again from the beginning.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            //play or pause based on state
            if (((MovieTexture)GetComponent<Renderer>().material.mainTexture).isPlaying)
            {
                ((MovieTexture)GetComponent<Renderer>().material.mainTexture).Stop();
            }
            else
            {
                ((MovieTexture)GetComponent<Renderer>().material.mainTexture).Play();
            }
        }
	}
}
