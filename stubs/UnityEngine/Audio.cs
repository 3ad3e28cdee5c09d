// Stand-in for the Unity engine: audio (nothing is heard; a source plays for its clip's length of game time).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];

        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < 0 || start > m_Data.Length) return false;
            Array.Copy(data, 0, m_Data, start, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        float m_Started = -1f;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>True from Play until the clip's length of game time has passed.</summary>
        public bool isPlaying => m_Started >= 0f && clip != null && Time.time - m_Started < clip.length;

        public void Play() { if (clip != null) m_Started = Time.time; }
        public void PlayOneShot(AudioClip clip) { }
    }
}
