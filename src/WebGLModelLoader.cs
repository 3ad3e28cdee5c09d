/*
 * On start, reads the model URL and a base URL from browser cookies. It points the NetworkManager
 * at the base when that cookie has a value, then asks the scene's RuntimeTriLibLoader to load the
 * model with the modelEditor flag.
 */
using GILES;
using TriLibCore;

public class WebGLModelLoader : UnityEngine.MonoBehaviour
{
    public bool modelEditor;

    private void Start()
    {
        string fileName = HttpCookie.GetCookie("modelURL");
        string baseURL = HttpCookie.GetCookie("baseURL");
        if (baseURL != "")
        {
            pb_MonoBehaviourSingleton<NetworkManager>.instance.url = baseURL;
        }

        UnityEngine.Debug.Log("trying to load file name: '" + fileName + "' from base: '" + baseURL + "'");
        UnityEngine.Object.FindObjectOfType<RuntimeTriLibLoader>().ModelFromURL(fileName, modelEditor);
    }

}
