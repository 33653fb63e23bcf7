// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener, AudioLowPassFilter and audio enums (Unity engine): keep their values, sound nothing.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }

        /// <summary>
        /// The stream argument is ignored and the sample data starts as all zeros.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency };
            c.data = new float[Math.Max(0, lengthSamples) * c.channels];
            return c;
        }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length && start + i < data.Length; i++) buffer[i] = data[start + i];
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length && start + i < data.Length; i++) data[start + i] = buffer[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Time, m_Delay, m_OneShotLeft;
        bool m_Playing, m_Paused;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; m_Time = 0f; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get { return (m_Playing && !m_Paused) || m_OneShotLeft > 0f; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f; }
        }

        public int timeSamples
        {
            get { return m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0; }
            set { if (m_Clip != null && m_Clip.frequency > 0) time = (float)value / m_Clip.frequency; }
        }

        public void Play() { Play(0UL); }

        public void Play(ulong delay)
        {
            if (m_Clip == null) return;
            if ((m_Playing && !m_Paused) || m_Time >= m_Clip.length) m_Time = 0f;
            m_Playing = true; m_Paused = false;
            m_Delay = delay / 44100f;
        }

        public void PlayDelayed(float delay) { Play(); if (m_Playing) m_Delay = Mathf.Max(0f, delay); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored and no sound is made: the call only keeps isPlaying true for the
        /// clip's length over the absolute pitch, so a 2 s clip at pitch 2 counts for 1 s.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));
        }

        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShotLeft = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.volume = volume;
            src.spatialBlend = 1f;
            src.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        void OnEnable() { if (playOnAwake && m_Clip != null && !m_Playing) Play(); }
        void OnDisable() { m_Playing = m_Paused = false; m_OneShotLeft = 0f; }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (m_OneShotLeft > 0f) m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - dt);
            if (!m_Playing || m_Paused || m_Clip == null) return;
            if (m_Delay > 0f) { m_Delay -= dt; if (m_Delay > 0f) return; dt = -m_Delay; m_Delay = 0f; }
            m_Time += dt * Mathf.Abs(pitch);
            float len = m_Clip.length;
            if (m_Time >= len)
            {
                if (loop && len > 0f) m_Time %= len;
                else { m_Playing = false; m_Time = 0f; }
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
