/*
 * Keeps this object on Follow and, after Delay, activates one more child fly every TimeToNextFly
 * seconds. Each new fly replaces the single looping sound. Losing Follow disables this object.
 */
using UnityEngine;

public class SpawnFlies : MonoBehaviour {
    public AudioClip[] SFX;
    private AudioSource MyAudio;
    public Transform Follow;
    public float TimeToNextFly = 5f;
    public float Delay = 35f;
    protected float lifetime = 0f;
    void Start () {
        // Starting at -Delay holds off any fly until Delay seconds have passed.
        lifetime -= Delay;
    }
	
	void Update () {
        if(Follow == null || !Follow.gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        transform.position = Follow.position;

        lifetime += Time.deltaTime;
        if(lifetime < 0f)
        {
            return;
        }
        // With Delay 35 and TimeToNextFly 5, at 47 seconds lifetime is 12, giving 2 flies.
        int ActiveNumberOfFlies = (int)(lifetime / TimeToNextFly);
        // Once the count passes the child count, no more flies activate.
        if (ActiveNumberOfFlies > transform.childCount)
        {
            return;
        }
        for(int i = 0; i < ActiveNumberOfFlies; i ++)
        {
            if(!transform.GetChild(i).gameObject.activeSelf)
            {
                transform.GetChild(i).gameObject.SetActive(true);
                if(MyAudio != null)
                {
                    Destroy(MyAudio);
                }
                // The clip index is the fly count minus one, so SFX needs a clip per child.
                MyAudio = Strafe_Utils.PlayAudioAt(SFX[ActiveNumberOfFlies - 1], transform.position, 0.25f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false, 1f, 1.01f, 0);
                if (MyAudio != null)
                {
                    MyAudio.loop = true;
                    MyAudio.transform.parent = transform;
                }
            }
        }
	}
}
