// Stand-in for ClockStone Audio Toolkit (AudioController, AudioObject): plays by audio id; each playing sound is an AudioObject that keeps its pan and volume until stopped.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	private static readonly List<AudioObject> s_playing = new List<AudioObject>();

	public static AudioObject Play(string audioID)
	{
		var go = new GameObject("AudioObject:" + audioID);
		AudioObject obj = go.AddComponent<AudioObject>();
		obj.audioID = audioID;
		s_playing.Add(obj);
		return obj;
	}

	public static bool IsPlaying(string audioID)
	{
		s_playing.RemoveAll(o => o == null);
		return s_playing.Exists(o => o.audioID == audioID && o.IsPlaying());
	}

	public static int Stop(string audioID)
	{
		int count = 0;
		foreach (AudioObject o in s_playing.ToArray())
			if (o != null && o.audioID == audioID && o.IsPlaying())
			{
				o.Stop();
				count++;
			}
		s_playing.RemoveAll(o => o == null || !o.IsPlaying());
		return count;
	}
}

public class AudioObject : MonoBehaviour
{
	public string audioID;
	public float volume = 1f;
	public float pan;
	private bool m_stopped;

	public bool IsPlaying() { return !m_stopped && this != null; }

	public void Stop()
	{
		if (m_stopped) return;
		m_stopped = true;
		Destroy(gameObject);
	}
}
