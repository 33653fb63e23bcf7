/*
 * Each time the object is enabled, plays one clip picked uniformly from sfx at the object's
 * position, using the configured volume, distance, mixer group and pitch range. sfx must not be
 * empty.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AwakeAudioRandom : MonoBehaviour
{
    public AudioClip[] sfx;
    public AudioMixerGroup group;
    public float pitchMin = 0.99f;
    public float pitchMax = 1.01f;
    public float minDist = 1f;
    public float vol = 1f;

    private AudioSource source;
    private void OnEnable()
    {
        this.source = Strafe_Utils.PlayAudioAt(this.sfx[UnityEngine.Random.Range(0, this.sfx.Length)], this.transform.position, this.vol, this.minDist, 0f, this.group, true, this.pitchMin, this.pitchMax, 0uL);
        
    }
}
