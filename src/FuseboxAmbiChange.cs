/*
 * Swaps a fuse box's idle ambience for a powered loop once the FuseHolder on the same object
 * reports four fuses. It plays power-up and install sounds once and fades the new loop in.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

public class FuseboxAmbiChange : MonoBehaviour
{
    public AudioClip idleAmbience;
    public AudioClip poweredAmbience;
    public AudioClip poweringUp;
    public AudioClip fuseInstall;
    public AudioMixerGroup group;
    AudioSource ambience;
    int activeFuses;
    bool poweredUp;
    public int secondsToFade;

    void Start()
    {
        ambience = Strafe_Utils.PlayAudioAt(idleAmbience, transform.position, .6f, 15f, 120f, group, false);
        ambience.loop = true;
        ambience.dopplerLevel = 0;
        ambience.spatialBlend = 1;
    }

    void Update()
    {
        // Polls the count each frame until it reaches 4; after that the powered branch runs once,
        // guarded by poweredUp.
        if (activeFuses < 4)
        {
            var FH = GetComponent<FuseHolder>();
            activeFuses = FH.FusesActive;
        }
        else if (!poweredUp)
        {
            ambience.Stop();
            ambience = Strafe_Utils.PlayAudioAt(poweredAmbience, transform.position, 0, 15f, 120f, group, false);
            ambience.loop = true;
            ambience.dopplerLevel = 0;
            ambience.spatialBlend = 1;
            poweredUp = true;
            var auddSource = Strafe_Utils.PlayAudioAt(poweringUp, transform.position, .9f, 10f, 180f, group);
            auddSource.dopplerLevel = 0;
            auddSource.spatialBlend = 1;
            var spark = Strafe_Utils.PlayAudioAt(fuseInstall, transform.position, .9f, 10f, 180f, group);
            spark.dopplerLevel = 0;
            spark.spatialBlend = 1;
        }
        if (poweredUp && ambience.volume < 1)
        {
            // Volume rises by deltaTime/(secondsToFade + 1) per frame, so secondsToFade 3 reaches
            // full volume in about 4 seconds; the +1 also keeps a setting of 0 from dividing by
            // zero.
            ambience.volume += (Time.deltaTime / (secondsToFade + 1));
        }
    }
}
