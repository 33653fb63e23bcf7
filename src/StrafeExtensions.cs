/*
 * Thin forwarders: each method hands its arguments, in order, to the Strafe_Utils method of the
 * same name and returns its result, so behaviour changes belong there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Extension forms of Strafe_Utils helpers, which callers use as clip.PlayAudioAt(...), list.CloneList() and so on.
/// </summary>
public static class StrafeExtensions
{
	/// <summary>
	/// These defaults are bound at the caller, so they, not any defaults Strafe_Utils.PlayAudioAt
	/// declares, reach the call.
	/// </summary>
	public static AudioSource PlayAudioAt(this AudioClip clip, Vector3 position, float Volume = 1f, float MinDist = 1f, float Spread = 0, AudioMixerGroup mixer = null, bool autoDestroy = true, float pitchRandMin = 1f, float pitchRandMax = 1.01f, ulong delay = 0)
	{
		return Strafe_Utils.PlayAudioAt(clip, position, Volume, MinDist, Spread, mixer, autoDestroy, pitchRandMin, pitchRandMax, delay);
	}

	public static List<T> CloneList<T>(this List<T> oldList)
	{
		return Strafe_Utils.CloneList(oldList);
	}

	public static string ConvertFromPKHex(this string s)
	{
		return Strafe_Utils.ConvertFromPKHex(s);
	}

	public static string ConvertToPKHex(this int value)
	{
		return Strafe_Utils.ConvertToPKHex(value);
	}
}
