/*
 * Plays a MovieTexture on a given material and routes the movie's own audio clip through a given
 * AudioSource. Play must run before Stop, Pause or UnPause, because those use the AudioSource that
 * Play stores. Play is a coroutine that does all of its work on its first step.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region InspectorClasses

[Serializable]
public class CrossPlatformMovie
{
	public MovieTexture movieTexture;
    public string streamingMoviePath;

	AudioSource m_audioSource;

	public IEnumerator Play(Material material, AudioSource audioSource)
	{
		material.mainTexture = movieTexture;
		m_audioSource = audioSource;
		m_audioSource.Stop();
		m_audioSource.clip = movieTexture.audioClip;
		movieTexture.Play();
		m_audioSource.Play();
        yield break;

	}

public void Stop()
{
	movieTexture.Stop();
	m_audioSource.Stop();
}

	public void Pause()
	{
		movieTexture.Pause();
		m_audioSource.Pause();
	}

	public void UnPause()
	{
		movieTexture.Play();
		m_audioSource.UnPause();
	}

	/// <summary>
	/// Returns false instead of touching the texture when no movie is assigned.
	/// </summary>
	public bool IsMoviePlaying()
	{
		if (movieTexture != null)
		{
			return movieTexture.isPlaying;
		}
		return false;

		
	}

	public float GetDuration()
	{
		return movieTexture.duration;
	}

	public void Update()
	{
	}
	
}

#endregion
