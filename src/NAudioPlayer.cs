using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine;

/// <summary>
/// A sound asset: reads its file through NAudio into the AudioSource's clip. NAudio's portable
/// part decodes WAV; other formats are logged and left silent.
/// </summary>
public class NAudioPlayer : MonoBehaviour
{
    public void SetFilePath(string path)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (!source)
            source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = Load(path);
    }

    private static AudioClip Load(string path)
    {
        if (Path.GetExtension(path).ToLower() != ".wav")
        {
            Debug.LogWarning("Cannot decode " + Path.GetFileName(path) + ": only WAV sounds are read.");
            return null;
        }

        using (WaveFileReader reader = new WaveFileReader(path))
        {
            ISampleProvider provider = reader.ToSampleProvider();
            List<float> samples = new List<float>();
            float[] buffer = new float[4096];
            int read;
            while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                    samples.Add(buffer[i]);
            }

            int channels = reader.WaveFormat.Channels;
            AudioClip clip = AudioClip.Create(Path.GetFileName(path), samples.Count / channels, channels, reader.WaveFormat.SampleRate, false);
            clip.SetData(samples.ToArray(), 0);
            return clip;
        }
    }
}
