/*
 * Resolves sound names to AudioClips and plays them. The first lookup loads every clip under the
 * Resources "Audio" folder into a shared map keyed by base name, so numbered variants share one
 * key and one of them is picked at random per request. Each play method goes through that lookup
 * and does nothing when the name is unknown.
 */
using Strafemod;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StrafegeonAudioManager
{
    /// <summary>
    /// Maps a base name to all its variant clips. It stays null until the first lookup, and each
    /// list holds at least one clip because a list is only created just before a clip is added to
    /// it.
    /// </summary>
    static Dictionary<string, List<AudioClip>> m_soundMap;

    public static AudioClip GetAudioClipFromName(string audio)
    {
        if (m_soundMap == null)
            BuildSoundMap();
        if (m_soundMap.ContainsKey(audio))
            return m_soundMap[audio][UnityEngine.Random.Range(0, m_soundMap[audio].Count)];

        return null;
    }

    static void BuildSoundMap()
    {
        m_soundMap = new Dictionary<string, List<AudioClip>>();
        var allSounds = Resources.LoadAll<AudioClip>("Audio");
        for (int i = 0; i < allSounds.Length; i++)
        {
            string name = allSounds[i].name;

            // Matches an underscore and digits at the very end: "Shot_12" gives "_12" and is
            // stored as "Shot", while "Shot" or "Shot_a" give an empty match and keep their full
            // name.
            var match = Regex.Match(name, @"_\d+$").Value;

            //remove number from end

            if (!string.IsNullOrEmpty(match) && name.LastIndexOf('_') >= 0)
                name = name.Substring(0, name.LastIndexOf('_'));

            if (!m_soundMap.ContainsKey(name))
            {
                m_soundMap.Add(name, new List<AudioClip>());
            }

            m_soundMap[name].Add(allSounds[i]);
        }
    }

    public static void PlayClipWithoutPosition(string name)
    {
        var clip = GetAudioClipFromName(name);
        if (clip != null)
        {
            // Unlike PlayClip, this builds a looping source parented to the camera at a fixed
            // volume of 0.25, without the SFX volume setting; nothing here stops the loop or
            // destroys the object.
            var audioSource = new GameObject("music").AddComponent<AudioSource>();
            audioSource.gameObject.transform.parent = GameManager.Instance.MainCameraController.transform;
            audioSource.transform.localPosition = Vector3.zero;
            audioSource.volume = .25f;
            audioSource.clip = clip;
            audioSource.loop = true;
            audioSource.playOnAwake = false;
            audioSource.Play();

        }
    }

    public static void PlayClip(string name, float volume = 1)
    {
        var clip = GetAudioClipFromName(name);
        if (clip != null)
        {
            // Plays at the camera position, with the volume scaled by the SFX setting: volume 0.5
            // with a setting of 0.8 gives 0.4.
            AudioSource.PlayClipAtPoint(clip, GameManager.Instance.MainCameraController.transform.position, volume * SettingsController.SFXVolume);
        }
    }

    public static void PlayClip(string name, Vector2 point, float volume = 1)
    {
        // Converts the 2D point and swaps argument order to reach the Vector3 overload.
        PlayClip(name, volume, point.ToVector3ZisY());
    }

    public static void PlayClip(string name, float volume, Vector3 point)
    {
        var clip = GetAudioClipFromName(name);
        if (clip != null)
            AudioSource.PlayClipAtPoint(clip, point, volume * SettingsController.SFXVolume);
    }
}
