/*
 * Plays tutorial movies on a mesh renderer for TutorialController. PlayMovie activates the object
 * and stores the request, and the next Update starts StartMovie. StartMovie assigns a material,
 * runs the movie's Play coroutine, then schedules the end callback and an alpha fade-out. Update
 * also ticks the current movie each frame, and OnMovieEnd hides the object and advances the
 * tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMovieController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, which throws on a second instance; never cleared here.
    /// </summary>
    private static TutorialMovieController instance;

    [SerializeField]
    private AudioSource MovieAudio;

    [SerializeField]
    private MeshRenderer MovieRenderer;

    [SerializeField]
    private CrossPlatformMovieMaterial MovieRendererMaterial;

    private bool m_shouldStartMovie;
    private CrossPlatformMovie m_movie;
    private float m_fadeOutTime;
    private bool m_deactivateAtEnd;

    /// <summary>
    /// Needs instance to be set, so Start must already have run.
    /// </summary>
    static public void PlayMovie(CrossPlatformMovie movie, float fadeOutTime, bool deactivateAtEnd = true)
    {
        instance.gameObject.SetActive(true);
        instance.PlayMovieImpl(movie, fadeOutTime, deactivateAtEnd);
    }

    static public void SetActive(bool active)
    {
        instance.gameObject.SetActive(active);
    }

    void Start()
    {
        if (instance != null) { throw new Exception(); }
        instance = this;
    }

    void OnDestroy()
    {
        if (m_movie != null)
        {
            m_movie.Stop();
        }
    }

    void PlayMovieImpl(CrossPlatformMovie movie, float fadeOutTime, bool deactivateAtEnd)
    {
        // A new request stops the previous movie and cancels its pending end call and fade.
        if (m_movie != null)
        {
            m_movie.Stop();
            CancelInvoke("OnMovieEnd");
            StopAllCoroutines();
        }

        m_shouldStartMovie = true;
        m_movie = movie;
        m_fadeOutTime = fadeOutTime;
        m_deactivateAtEnd = deactivateAtEnd;
    }

    void Update()
    {
        // Each stored request starts the coroutine once.
        if (m_shouldStartMovie)
        {
            StartCoroutine(StartMovie());
            m_shouldStartMovie = false;
        }


        if (m_movie != null)
        {
            m_movie.Update();
        }
    }

    IEnumerator StartMovie()
    {
        MovieRenderer.gameObject.SetActive(true);
        MovieRenderer.material = MovieRendererMaterial.GetMaterial();

        yield return StartCoroutine(m_movie.Play(MovieRenderer.sharedMaterial, MovieAudio));

        if (m_deactivateAtEnd)
        {
            // Counted from when Play finishes, so OnMovieEnd fires one movie duration after that
            // point.
            Invoke("OnMovieEnd", m_movie.GetDuration());
        }

        // Resets the material to opaque so that an earlier fade doesn't carry over.
        MovieRenderer.sharedMaterial.color = Color.white;
        if (m_fadeOutTime > 0.0f)
        {
            // The fade waits duration minus fadeOutTime and then fades over fadeOutTime.
            StartCoroutine(FadeOut(m_movie.GetDuration() - m_fadeOutTime, m_fadeOutTime));
        }
    }

    void OnMovieEnd()
    {
        instance.gameObject.SetActive(false);
        TutorialController.GoToNextState();
    }

    /// <summary>
    /// Alpha falls linearly from 1 toward 0; for example duration 20 and fade 2 waits 18 s, and at
    /// 19 s alpha is 0.5.
    /// </summary>
    IEnumerator FadeOut(float startTime, float fadeOutTime)
    {
        yield return new WaitForSeconds(startTime);

        float timeStart = Time.time;
        float timeEnd = Time.time + fadeOutTime;

        yield return new WaitForEndOfFrame();

        while (Time.time < timeEnd)
        {
            float t = (Time.time - timeStart) / fadeOutTime;
            Color newColor = Color.white;
            newColor.a = 1.0f - t;
            MovieRenderer.sharedMaterial.color = newColor;

            yield return new WaitForEndOfFrame();
        }
    }

}
