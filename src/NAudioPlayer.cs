using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NLayer;
using UnityEngine;

/// <summary>
/// A sound asset: reads its file into the AudioSource's clip, WAV through NAudio's portable part
/// and MP3 through NLayer; other formats are logged and left silent.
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
        string type = Path.GetExtension(path).ToLower();
        if (type == ".mp3")
        {
            using (MpegFile mp3 = new MpegFile(path))
                return Clip(path, mp3.ReadSamples, mp3.Channels, mp3.SampleRate);
        }
        if (type != ".wav")
        {
            Debug.LogWarning("Cannot decode " + Path.GetFileName(path) + ": only WAV and MP3 sounds are read.");
            return null;
        }

        using (WaveFileReader reader = new WaveFileReader(path))
            return Clip(path, reader.ToSampleProvider().Read, reader.WaveFormat.Channels, reader.WaveFormat.SampleRate);
    }

    /// <summary>
    /// Reads the interleaved samples to the end into a clip named after the file.
    /// </summary>
    private static AudioClip Clip(string path, Func<float[], int, int, int> read, int channels, int sampleRate)
    {
        List<float> samples = new List<float>();
        float[] buffer = new float[4096];
        int count;
        while ((count = read(buffer, 0, buffer.Length)) > 0)
        {
            for (int i = 0; i < count; i++)
                samples.Add(buffer[i]);
        }

        AudioClip clip = AudioClip.Create(Path.GetFileName(path), samples.Count / channels, channels, sampleRate, false);
        clip.SetData(samples.ToArray(), 0);
        return clip;
    }
}
