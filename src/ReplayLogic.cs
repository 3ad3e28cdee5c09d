/*
 * Resets a running level after a fade or an idle timeout. ReplayLevel fades every renderer under
 * the scene root to transparent over about a hundred frames. FastReplay then clears run state and
 * reloads the last loaded level JSON, and OnReloaded runs once when that load finishes.
 * InactivityCheck polls the headset each second and calls ReplayLevel after UserTimeout minutes
 * without activity, except in the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using GILES;
using TriLibCore.Samples;
using Valve.VR;

public class ReplayLogic : pb_MonoBehaviourSingleton<ReplayLogic>
{
    /// <summary>
    /// Time.time of the last headset activity seen, or -1 when no timeout is counting.
    /// </summary>
    [SerializeField, ReadOnly]
    float lastInVRTime = -1;
    [Tooltip("User timeout in minutes")]
    public float UserTimeout = 15;

    public bool StageStarted;
    [SerializeField]
    bool isEditor=false;

    [Button]
    public void ReplayLevel()
    {
        //fade out
        Transform scene = pb_Scene.instance.transform;
        StartCoroutine(FadeScene(scene));
        isEditor = SavedUser.instance.isEditor;
        // Keeps the user manager alive across scene loads.
        DontDestroyOnLoad(UserManager.instance.gameObject);
    }

    private bool UserInVR()
    {
        if (OpenVR.System == null) return false;
        // Device 0 is the headset in OpenVR. Only the user-interaction level counts as present,
        // and having no VR runtime counts as absent.
        return OpenVR.System.GetTrackedDeviceActivityLevel(0) == EDeviceActivityLevel.k_EDeviceActivityLevel_UserInteraction;
    }
    void Start()
    {
        isEditor = SavedUser.instance.isEditor;

        StartCoroutine(InactivityCheck());
    }
    IEnumerator InactivityCheck()
    {
        while (true)
        {
            // Clearing the mark at the top of each loop means the timeout branch below never fires
            // in the editor.
            if (isEditor) lastInVRTime = -1;
            if (!StageStarted || isEditor)
                yield return new WaitForSecondsRealtime(1);
            //Track user VR use, when timeout, automatically log out
            if (UserInVR())
            {
                //Reset counter when the user inserts the headset
                lastInVRTime = Time.time;
            }
            else if (lastInVRTime != -1 && lastInVRTime < Time.time - (UserTimeout * 60))
            {
                //Log out user when time limit has passed
                lastInVRTime = -1;
                // With UserTimeout 15 this fires once the last activity is over 900 seconds old.
                // Resetting the mark first stops repeated calls while the fade runs.
                ReplayLevel();
            }

            yield return new WaitForSecondsRealtime(1);
        }
    }
    IEnumerator FadeScene(Transform scene)
    {
        float rate = 1f;
        while (rate >= 0)
        {
            foreach (Renderer rd in scene.GetComponentsInChildren<Renderer>())
            {
                changeMaterialModeToFadeMode(rd);
                int i = 0;
                foreach (Material mt in rd.materials)
                {
                    Color c = mt.color;
                    c.a = rate;
                    rd.materials[i].color = c;
                    i++;
                }
            }
            yield return new WaitForEndOfFrame();
            rate -= 0.01f;
        }
        FastReplay();
        yield return null;
    }
    internal void FastReplay()
    {
        HashingManager.instance.ClearHashTable();
        GILES.Interface.pb_Hierarchy.instance.RebuildInspector();
        Controller.Instance.ClearAll();
        PanoramaManager.instance.ClearImage();
        VRPopupManager.instance.HidePopup();
        foreach (HackedHand hand in FindObjectsOfType<HackedHand>()) hand.ForceDrop();
        GameObject poi = GameObject.Find("ReplayPOI");
        if (poi) poi.SetActive(false);

        //Load original level again
        pb_Scene.instance.currentLevelName = LevelEditorOnLoaded.instance.lastLoadedName;
        // Subscribing before LoadLevel means the handler is attached however soon the load
        // finishes.
        pb_Scene.instance.onLevelLoaded += OnReloaded;
        pb_Scene.LoadLevel(LevelEditorOnLoaded.instance.lastLoadedJson, true);
    }

    void OnReloaded()
    {
        // Unsubscribing first makes each replay run this handler only once.
        pb_Scene.instance.onLevelLoaded -= OnReloaded;

        GameObject.Find("EpilepsyFixer")?.SetActive(false);

        foreach (ThrowableCanDisable canDisable in pb_Scene.instance.transform.transform.GetComponentsInChildren<ThrowableCanDisable>())
            canDisable.ResetPosition(true); // silent: the reset callbacks of the old run are not called

        pb_Scene.instance.ThisIsAReload();
    }
    void changeMaterialModeToFadeMode(Renderer rd)
    {
        foreach (Material mt in rd.materials)
        {
            // Alpha blending with source alpha and no depth writes, in the transparent render
            // queue 3000, lets the lowered color alpha show through.
            mt.SetFloat("_Mode", 2);
            mt.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            mt.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            mt.SetInt("_ZWrite", 0);
            mt.DisableKeyword("_ALPHATEST_ON");
            mt.EnableKeyword("_ALPHABLEND_ON");
            mt.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            mt.renderQueue = 3000;
        }
    }
}
