/*
 * Ducks and muffles the audio mixer as the player nears a black hole. Each frame it measures the
 * player's distance to the center object. Inside the radius it lowers music and sound volume and
 * closes two low-pass filters. It restores the levels read at Start when the player is outside the
 * radius or the parent BlackHole is dead.
 */
using UnityEngine;
using UnityEngine.Audio;

public class BlackHoleAudio : MonoBehaviour
{
    GameObject player;
    public GameObject center;
    float distance;
    float p;
    float newVol;
    float radius;
    public float sfxVol;
    public float musicVol;

    // Dsp parameters
    public AudioMixer theMixer;

    // Use this for initialization
    void Start()
    {
        player = GameObject.Find("StrafeMan");
        // Half the difference of the two x scales, so scales of 10 and 2 give a radius of 4.
        radius = (transform.localScale.x - center.transform.localScale.x) / 2;
        theMixer.GetFloat("SoundVolume", out sfxVol);
        theMixer.GetFloat("MusicVolume", out musicVol);
    }

    void Update()
    {
        distance = Vector3.Distance(player.transform.position, center.transform.position);
        if (!(transform.parent.gameObject.GetComponent<BlackHole>().isDead))
        {
            if (distance <= radius)
            {

                // p runs from 1 at the edge toward 0 at the center. Log base 5 of 0.2 is -1, so
                // newVol is -10 and both volumes drop 10 below their baselines.
                p = distance / radius;

                newVol = 10 * Mathf.Log(p, 5);

                theMixer.SetFloat("MusicVolume", musicVol - Mathf.Abs(newVol));
                theMixer.SetFloat("SoundVolume", sfxVol - Mathf.Abs(newVol));

                // At p = 0.5 the music cutoff is 6000 and the sound cutoff is 0.25 × 18000 = 4500,
                // so sound muffles faster.
                theMixer.SetFloat("musicLowPass", p * 12000);
                theMixer.SetFloat("soundLowPass", Mathf.Pow(p, 2) * 18000);
            }
            else if (distance > radius)
            {
                theMixer.SetFloat("MusicVolume", musicVol);
                theMixer.SetFloat("SoundVolume", sfxVol);
                theMixer.SetFloat("musicLowPass", 22000);
                theMixer.SetFloat("soundLowPass", 22000);
            }
        }
        else
        {
            theMixer.SetFloat("MusicVolume", musicVol);
            theMixer.SetFloat("SoundVolume", sfxVol);
            theMixer.SetFloat("musicLowPass", 22000);
            theMixer.SetFloat("soundLowPass", 22000);
        }

    }
}
