using UnityEngine;

/// <summary>
/// Random Oneshot
/// </summary>
public class RandomOneShotSFX : MonoBehaviour {
    public AudioClip[] Clips;
    public AudioSource source;

    // Use this for initialization
    void Start ()
    {
        // The source is never looked up, so it must be assigned in the inspector.
        source.PlayOneShot(SeededRandom.GetSeededRandom<AudioClip>(Clips, Random.value));
	}

}
