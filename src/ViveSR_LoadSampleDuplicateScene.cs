/*
 * Each frame in which SwitchSampleDuplicateScene is true requests a load of the scene named
 * ViveSR_Sample_duplicate. This class never clears the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ViveSR_LoadSampleDuplicateScene : MonoBehaviour
{

    public bool SwitchSampleDuplicateScene = false;

    private void LoadSampleDuplicate()
    {
        SceneManager.LoadScene("ViveSR_Sample_duplicate");
    }

    // Update is called once per frame
    void Update()
    {
        if (SwitchSampleDuplicateScene == true)
        {
            LoadSampleDuplicate();
        }
    }
}
