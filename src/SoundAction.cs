/*
 * A flow step that plays a sound when triggered. It loads the clip from Resources by name and
 * plays it on the object's AudioSource, adding one if there is none, then fires its first output.
 * With triggerNextOnSoundEnd set, the output waits for the clip's length. The two settings are
 * serialized under keys that the serialization constructor reads back.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Plays the clip named selectedSound (a resource) and passes the flow on, at once or, with
/// triggerNextOnSoundEnd, when the clip has played.
/// </summary>
[Serializable]
public class SoundAction : ActionObject
{
    public string selectedSound = "";
    public bool triggerNextOnSoundEnd;

    protected void Awake()
    {
        action = GetType().Name;
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        // A name with no matching resource gives null, so nothing plays and the flow passes on at
        // once.
        AudioClip clip = Resources.Load<AudioClip>(selectedSound);
        AudioSource source = GetComponent<AudioSource>();
        if (!source)
        {
            // The added source stays on the object, so later triggers reuse it and restart its
            // clip.
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = clip;
        source.Play();
        if (triggerNextOnSoundEnd && clip)
        {
            // A 2.5 s clip therefore fires the output 2.5 s after the trigger.
            yield return new WaitForSeconds(clip.length);
        }
        TriggerOutput(outPuts[0].name);
    }

    public void SetSound(string value) { selectedSound = value; }

    public void OnSoundEndChanged(bool value) { triggerNextOnSoundEnd = value; }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("selectedSound", selectedSound);
        info.AddValue("triggerNextOnSoundEnd", triggerNextOnSoundEnd);
    }

    public SoundAction()
    {
    }

    public SoundAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        selectedSound = info.GetString("selectedSound");
        triggerNextOnSoundEnd = info.GetBoolean("triggerNextOnSoundEnd");
    }
}
