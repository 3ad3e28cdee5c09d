/*
 * ASD finds the first active MeshInfo in the scene and calls its TestSave.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebGL_testSave : MonoBehaviour
{
    public void ASD()
    {
        FindObjectOfType<MeshInfo>().TestSave();
    }
}
