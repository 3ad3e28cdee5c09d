/*
 * Menu scene script whose buttons load the license, file upload and Texture2DToMat example scenes
 * by name; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WebGLFileUploaderExample
{
    public class WebGLFileUploaderExample : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
        }

        public void OnShowLicenseButtonClick()
        {
            SceneManager.LoadScene("ShowLicense");
        }

        public void OnFileUploadExampleButtonClick()
        {
            // LoadScene finds a scene by name only if it is included in the build settings.
            SceneManager.LoadScene("FileUploadExample");
        }

        public void OnTexture2DToMatExampleButtonClick()
        {
            SceneManager.LoadScene("Texture2DToMatExample");
        }
    }
}
