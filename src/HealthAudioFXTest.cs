using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The fields are assigned in the Inspector, and no code here reads them.
/// </summary>
public class HealthAudioFXTest : MonoBehaviour {

    float currentHealth;
    bool belowThresh = false;

    public AudioMixer theMixer;
    public AudioMixerSnapshot death;
    public AudioMixerSnapshot deathReset;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        
	}
}
