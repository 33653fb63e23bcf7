/*
 * On each enable, caches the AudioSource's starting clip once, puts that clip back, and starts
 * playback when it isn't already playing.
 */
using UnityEngine;
using UnityEngine.Audio;
public class BugInHand : MonoBehaviour {
    private AudioClip bugLoop;
    private AudioSource BugIdle;

    void OnEnable() {
        if (BugIdle == null) {
            BugIdle = GetComponent<AudioSource>();
            bugLoop = BugIdle.clip;
        }
        BugIdle.clip = bugLoop;
        if (!BugIdle.isPlaying) {
            BugIdle.Play();
        }
    }

}
