/*
 * The last SoundManager to wake becomes instance, and PlaySuccessSound plays successSound as a
 * one-shot over the source's current sound.
 */
using UnityEngine;

/// <summary>
/// Plays the scene's feedback sounds.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    [SerializeField]
    AudioSource source;
    [SerializeField]
    AudioClip successSound;

    void Awake()
    {
        instance = this;
    }

    public void PlaySuccessSound()
    {
        source.PlayOneShot(successSound);
    }
}
