/*
 * Holds clips, an audio source and a mixer group; PlayVoiceClip takes a slider value and has no
 * body.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

public class GenderSliderSounds : MonoBehaviour
{
    public AudioClip[] clipsToPlay;
    public AudioSource source;
    public AudioMixerGroup group;

    public void PlayVoiceClip(float val)
    {
    }
}
