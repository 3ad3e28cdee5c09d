/*
 * Scene script whose back button returns from the license scene to the example menu scene; its
 * Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WebGLFileUploaderExample
{
    public class ShowLicense : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
        }

        public void OnBackButtonClick()
        {
            SceneManager.LoadScene("WebGLFileUploaderExample");
        }
    }
}
