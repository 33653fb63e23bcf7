using UnityEngine;

public class Dispenser_Open_Close : MonoBehaviour {

    public Animation animToTrigger;
    private AudioSource MyAudio;
    private AnimationState anim;
    private float givenSpeed;
    private bool open;
    public AudioClip openSound, closeSound;
    public UnityEngine.Audio.AudioMixerGroup openClose; //(Unity 5) AudioMixerGroup for open/close
    private int playbackPos = 0;
    private bool TryToOpen, TryToClose;
    [HideInInspector]
    public bool ForceClosed;

    // Use this for initialization
    void Start () {
        // The clip is started and then frozen at speed 0. Update drives it forward or backward by
        // changing the speed.
        animToTrigger.Play();
        foreach (AnimationState state in animToTrigger)
        {
            anim = state;
            anim.wrapMode = WrapMode.ClampForever;
        }
        givenSpeed = anim.speed;
        anim.speed = 0;
        MyAudio = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update () {
		if(!open && TryToOpen && !ForceClosed)
        {
            // Open is checked before close, so leaving and re-entering in the same frame ends up
            // open.
            if (!animToTrigger.isPlaying)
                animToTrigger.Play();
                
            MyAudio.Stop();
            MyAudio.clip = openSound;
            MyAudio.outputAudioMixerGroup = openClose; //(Unity 5) Sets the AudioSource's AudioMixerGroup
            MyAudio.Play();
            open = true;
        }
        if (open)
        {
            // ForceClosed shuts an open dispenser and also blocks it from opening.
            if(TryToClose || ForceClosed)
            {
                MyAudio.Stop();
                MyAudio.clip = closeSound;
                MyAudio.outputAudioMixerGroup = openClose; //(Unity 5) Sets the AudioSource's AudioMixerGroup
                MyAudio.Play();
                open = false;
                TryToClose = false;
            }
        }
        if (open)
        {
            // With ClampForever the time can pass the clip length, so the speed is stopped once
            // the clip has played out.
            if(anim.time > anim.length)
            { anim.speed = 0; }
            else
            { anim.speed = givenSpeed; }
        }
        else
        {
            // When closed, the animation plays backward until the time reaches zero.
            if (anim.time > 0)
                anim.speed = -givenSpeed;
            else
                anim.speed = 0f;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject != StrafeMan_Controller.playerGameObject)// Only check when we enter if it's just streifman!
            return;
        TryToClose = false;
        TryToOpen = true;
    }

    void OnTriggerStay(Collider other)
    {
        // OnTriggerStay keeps asserting the open request while the player stays inside, even after
        // a forced close is lifted.
        if (other.gameObject != StrafeMan_Controller.playerGameObject)// Only check when we enter if it's just streifman!
            return;
        TryToClose = false;
        TryToOpen = true;
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject != StrafeMan_Controller.playerGameObject)// Only check when we enter if it's just streifman!
            return;
        TryToClose = true;
        TryToOpen = false;
    }
}
