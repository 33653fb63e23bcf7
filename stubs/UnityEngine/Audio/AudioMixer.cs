// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerGroup, AudioMixerSnapshot (Unity engine): exposed parameters kept by name, snapshots recorded.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerSnapshot activeSnapshot { get; internal set; }

        /// <summary>
        /// Any name is stored and true is returned; Unity returns false for a name the mixer does
        /// not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.activeSnapshot = this; }
    }
}
