/*
 * When the player's root object enters this trigger, this instance becomes the static CurrentFader
 * and clears every Done flag. Update on the current fader then moves each AudioSource's volume
 * toward VolumeGoal at FadeSpeed per second. A later trigger takes over and leaves unfinished
 * fades where they are. For example, volume 0.2, goal 1 and speed 0.5 takes 1.6 seconds.
 */
using UnityEngine;

public class FadeAmbience : MonoBehaviour
{
  public static FadeAmbience CurrentFader;

  [System.Serializable]
  public struct Sequences
  {
    public AudioSource AmbienceToFade;
    public float VolumeGoal;
    public float FadeSpeed;
    public bool Done;
  }

  public Sequences[] Ambiences;

  void OnTriggerEnter(Collider col)
  {
    if(col.transform.root.gameObject == StrafeMan_Controller.playerGameObject)
    {
      CurrentFader = this;

      for(int i = 0; i < Ambiences.Length; i++)
      {
        // Sequences is a struct, so writing through the array index changes the stored element; a
        // foreach copy would not.
        Ambiences[i].Done = false;
      }
    }
  }

  void Update()
  {
    if(CurrentFader == this)
    {
      bool everythingDone = true;

      for(int i = 0; i < Ambiences.Length; i++)
      {
        if(Ambiences[i].Done)
          continue;

        if(Ambiences[i].AmbienceToFade.volume < Ambiences[i].VolumeGoal)
        {
          Ambiences[i].AmbienceToFade.volume += Time.deltaTime * Ambiences[i].FadeSpeed;

          if(Ambiences[i].AmbienceToFade.volume >= Ambiences[i].VolumeGoal)
          {
            // Overshoot is clamped to the goal and marked Done, so the next frame skips this
            // entry.
            Ambiences[i].AmbienceToFade.volume = Ambiences[i].VolumeGoal;
            Ambiences[i].Done = true;
          }
        }
        else if(Ambiences[i].AmbienceToFade.volume > Ambiences[i].VolumeGoal)
        {
          Ambiences[i].AmbienceToFade.volume -= Time.deltaTime * Ambiences[i].FadeSpeed;

          if(Ambiences[i].AmbienceToFade.volume <= Ambiences[i].VolumeGoal)
          {
            Ambiences[i].AmbienceToFade.volume = Ambiences[i].VolumeGoal;
            Ambiences[i].Done = true;
          }
        }

        if(!Ambiences[i].Done)
        {
          everythingDone = false;
        }
      }

      // Once all entries are done, no fader runs until a trigger is entered again.
      if(everythingDone)
        CurrentFader = null;
    }
  }
}
