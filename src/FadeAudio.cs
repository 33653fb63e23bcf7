/*
 * Fades the attached AudioSource in from silence up to the volume it had at Start, or out to
 * silence and stops it. Each call stops running fades first, so the two never fight over the
 * volume.
 */
using UnityEngine;
using System.Collections;

public class FadeAudio : MonoBehaviour
{
  AudioSource MySource;
  float GoalVolume = 1;

  // Use this for initialization
  void Start ()
  {
    MySource = GetComponent<AudioSource>();

    if(MySource == null)
    {
      Debug.Log("No audiosource attached.");
      // Without an AudioSource this component removes itself, so FadeIn and FadeOut must not be
      // called on it.
      Object.Destroy(this);
      return;
    }

    GoalVolume = MySource.volume;
  }

  public void FadeIn(float FadeSpeed = 1)
  {
    StopAllCoroutines();
    StartCoroutine(RealFadeIn(FadeSpeed));
  }

  IEnumerator RealFadeIn(float FadeSpeed)
  {
    // A fade-in always restarts from zero, even if the source was already partly audible.
    MySource.volume = 0;
    MySource.Play();

    while(true)
    {
      MySource.volume += Time.deltaTime * FadeSpeed;

      if(MySource.volume >= GoalVolume)
      {
        MySource.volume = GoalVolume;
        break;
      }

      // Each step waits for a fixed update and adds Time.deltaTime times FadeSpeed.
      yield return new WaitForFixedUpdate();
    }
  }

  public void FadeOut(float FadeSpeed = 1)
  {
    StopAllCoroutines();

    StartCoroutine(RealFadeOut(FadeSpeed));
  }

  IEnumerator RealFadeOut(float FadeSpeed)
  {
    while(true)
    {
      MySource.volume -= Time.deltaTime * FadeSpeed;

      if(MySource.volume <= 0)
      {
        MySource.volume = 0;
        MySource.Stop();
        break;
      }

      yield return new WaitForFixedUpdate();
    }
  }
}
