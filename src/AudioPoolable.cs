/*
 * Prepares and plays a sound on a reused object. OnEnable detaches the object and either adds an
 * AudioSource or resets the existing one. Init, which must follow, copies the public fields onto
 * that source and picks a mixer group. It then starts playback now, after a delay, or not at all.
 * With AutoDestroy set, the object is handed to vp_Utility.Destroy once the delay, the clip length
 * and 0.1 s have passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class AudioPoolable : MonoBehaviour
{
    public AudioSource PooledSource;
    public AudioClip clip;
    public float volume = 0;
    public float minDistance = 0;
    public float spread = 0;
    public float spatialBlend;
    public float pitch = 0;
    public ulong PlayDelayed = 0;
    public AudioMixerGroup outputAudioMixerGroup;
    public bool AutoDestroy = false;

    private void OnEnable()
    {
        transform.parent = null;
        if (PooledSource == null)
        {
            PooledSource = gameObject.AddComponent<AudioSource>();
        }
        else
        {
            Strafe_Utils.ResetAudioSourceSettings(PooledSource);
        }
    }
    IEnumerator AutoDestroyRoutine(float time)
    {
        yield return new WaitForSeconds(time);
        vp_Utility.Destroy(gameObject);
    }
    public void Init(bool skip = false)
    {
        PooledSource.priority = 128;
        PooledSource.clip = clip;
        PooledSource.volume = volume;
        PooledSource.minDistance = minDistance;
        PooledSource.spread = spread;
        PooledSource.spatialBlend = spatialBlend;
        PooledSource.pitch = pitch;
        // The delay is in samples, as AudioSource.Play(ulong) takes it, at the 44.1 kHz output rate.
        float delaySeconds = PlayDelayed / 44100f;
        if (PlayDelayed != 0)
        {
            PooledSource.PlayDelayed(delaySeconds);
        }
        if (outputAudioMixerGroup == null)
        {
            // The fallback group is written back into the field, so later Init calls on this
            // object reuse it.
            outputAudioMixerGroup = Strafe_Utils.StrafeUtilAudio.GetComponent<AudioSource>().outputAudioMixerGroup;
        }

        PooledSource.outputAudioMixerGroup = outputAudioMixerGroup;


        if(AutoDestroy)
		{
            // Needs a clip. Example: PlayDelayed 22050 gives 0.5 s, so with a 2 s clip the object
            // goes after 2.6 s.
            StartCoroutine(AutoDestroyRoutine(delaySeconds+clip.length+0.1f));
		}


        // A nonzero delay has already scheduled playback above, so immediate play happens only
        // without one and without skip.
        if (!skip && PlayDelayed == 0)
        {
            PooledSource.Play();
            
        }
    }
}
