/*
 * Each time the component is enabled, it puts a random clip from the list on the AudioSource and
 * plays it if PlayOnEnable is set.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// plays a random song from a list
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RandomAudioClip : MonoBehaviour {

    public List<AudioClip> clips;
    public bool PlayOnEnable = true;
    protected AudioSource source;

    void OnEnable()
    {
        // The source is fetched lazily because OnEnable runs before Start.
        if (source == null)
            source = GetComponent<AudioSource>();
        source.clip = clips.RandomObject();
        if (PlayOnEnable)
            source.Play();
    }
}
