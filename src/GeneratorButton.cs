/*
 * Generator button that, pressed once by the player, sets KeyCardIcons.caveGenerator, which
 * FuseHolder needs in zone 2. It swaps the half-powered ambience loop for a powered one, plays a
 * power-up sound, and eases two screen animations to their end frames.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using DG.Tweening;

public class GeneratorButton : MonoBehaviour {
    public GameObject Button;

    public int topstartFrame;
    public int topendFrame;
    public Ease topEase;

    public int bottomstartFrame;
    public int bottomendFrame;
    public Ease bottomEase;
    public textureAnimator TopScreen;
    public textureAnimator BottomScreen;
    public AudioClip halfAmbience;
    public AudioClip poweredAmbience;
    public AudioClip poweringUp;
    public AudioMixerGroup group;
    AudioSource ambience;
    protected bool pressed;
    // Use this for initialization
    void Start () {
         ambience = Strafe_Utils.PlayAudioAt(halfAmbience, transform.position, 1, 30f, 160f, group, false);
        ambience.loop = true;
        ambience.maxDistance = 60;
        ambience.dopplerLevel = 0;
        ambience.spatialBlend = 1;
    }
	
	// Update is called once per frame
	void Update () {
		// pressed makes this one-shot; the 7-unit distance and in-front-of-camera checks match the
		// fuse box button.
		if (!pressed && Input.GetButtonDown("Interact") && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, Button.transform.position) < 7)
        {
            if (StrafeMan_Controller.playerComponent.myCameraComponent.WorldToScreenPoint(Button.transform.position).z > 0)
            {
                pressed = true;
                var tweener = Button.GetComponent<DOTweenAnimation>();
                tweener.DORestart();
                KeyCardIcons.caveGenerator = true;
                ambience.Stop();
                ambience = Strafe_Utils.PlayAudioAt(poweredAmbience, transform.position, 1, 30f, 170f, group, false, 1f, 1.01f, 8ul);
                ambience.loop = true;
                ambience.dopplerLevel = 0;
                ambience.spatialBlend = 1;
                var auddSource = Strafe_Utils.PlayAudioAt(poweringUp, transform.position, 1.3f, 10f, 180f, group);
                auddSource.dopplerLevel = 0;
                auddSource.spatialBlend = 1;
                StartCoroutine(TweenAnim(4, TopScreen, topstartFrame, topendFrame, topEase));
                StartCoroutine(TweenAnim(3, BottomScreen, bottomstartFrame, bottomendFrame, bottomEase));
            }
        }
	}

    /// <summary>
    /// Drives forcedFrame from startFrame to endFrame over time seconds along the given ease. Each
    /// step waits about a frame and recomputes progress, so with time 4 and 1 second left progress
    /// is 1 - 1/4 = 0.75. The eased value is truncated to an int.
    /// </summary>
    IEnumerator TweenAnim(float time, textureAnimator anim, int startFrame, int endFrame, Ease type)
    {
        float StartTime = time;
        float percentage = 0;
        while (time > 0)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            time -= Time.deltaTime;
            percentage = 1 - time / StartTime;
            anim.forcedFrame = (int)DOVirtual.EasedValue(startFrame, endFrame, percentage, type);
        }
        // The last loop step can push progress past 1, so the end frame is set again at exactly 1.
        anim.forcedFrame = (int)DOVirtual.EasedValue(startFrame, endFrame, 1, type);
    }
}
