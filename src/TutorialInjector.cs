/*
 * A coroutine Start that waits for the menu scene, keeps this object alive, loads scene 1
 * asynchronously, and waits until that scene is active and LoadingManager has finished. After
 * fixed delays it plays the clip ac on an added AudioSource. It connects
 * GazeRestarter.OnLevelEnded to MiscLogicManager's OnEnded, then waits for the clip to finish
 * before destroying itself.
 */
using GILES;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class TutorialInjector : MonoBehaviour
{
    internal int menuscene = 0;
    internal int loadScene = 1;
    public AudioClip ac;
    IEnumerator Start()
    {
        while (SceneManager.GetActiveScene().buildIndex != menuscene)
            yield return null;
        // Keeps this object, and with it the running coroutine, alive through the scene change
        // that the next line starts.
        DontDestroyOnLoad(gameObject);
        SceneManager.LoadSceneAsync(loadScene);
        while (SceneManager.GetActiveScene().buildIndex != loadScene)
            yield return null;
        yield return new WaitForSeconds(0.5f);
        while (LoadingManager.instance.isLoading)
            yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(5.5f);
        if(loadScene == 1)
        {
            var audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = ac;
            audioSource.Play();            
            if(MiscLogicManager.instance.OnEnded != null)
                MiscLogicManager.instance.OnEnded.AddListener(FindObjectOfType<GazeRestarter>().OnLevelEnded);
            while (audioSource.isPlaying)
                yield return new WaitForEndOfFrame();
            audioSource = null;
        }
        Destroy(gameObject);
    }
}
