/*
 * Each frame in which SwitchSampleScene is true loads the scene named ViveSR_Sample in single
 * mode. Nothing here resets the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ViveSR_LoadSampleScene : MonoBehaviour
{

    public bool SwitchSampleScene = false;


    private void LoadSample()
    {
        SceneManager.LoadScene("ViveSR_Sample");

    }

    // Update is called once per frame
    void Update()
    {
        if (SwitchSampleScene == true)
        {
            LoadSample();
        }
    }
}
