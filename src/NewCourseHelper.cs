/*
 * Handles the new-course form's OK click. It locks the form and reads a cookie to pick a course
 * type. It then starts the matching creation coroutine on the network manager and loads scene 1
 * once the course comes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCourseHelper : MonoBehaviour
{
    public InputField coureName;
    public InputField courseDesc;
    public Button ok;
    public CanvasGroup cg;

    public void OkClicked()
    {
        // The button and canvas group are disabled so a second click cannot start another request;
        // nothing here re-enables them.
        ok.enabled = false;
        cg.interactable = false;
        string courseModulTypeId = HttpCookie.GetCookie("courseModulTypeId");
        Debug.Log("New Course with courseModulTypeId: " + courseModulTypeId);
        // Values "1", "2" and "3" map to Normal, Quality and Dobot; any other value, including
        // null, falls back to Normal.
        switch (courseModulTypeId)
        {
            case "1":
                SavedUser.instance.courseType = SavedUser.CourseType.Normal;
                StartCoroutine(NetworkManager.instance.CreateCurse(coureName.text, courseDesc.text, (NetworkManager.WSCourse course) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                }));
                break;
            case "2":
                SavedUser.instance.courseType = SavedUser.CourseType.Quality;
                StartCoroutine(NetworkManager.instance.CreateQualityCurse(coureName.text, courseDesc.text, (NetworkManager.WSCourse course) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                }));
                break;
            case "3":
                SavedUser.instance.courseType = SavedUser.CourseType.Dobot;
                StartCoroutine(NetworkManager.instance.CreateDobotCurse(coureName.text, courseDesc.text, (NetworkManager.WSCourse course) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                }));
                break;
            default:
                SavedUser.instance.courseType = SavedUser.CourseType.Normal;
                StartCoroutine(NetworkManager.instance.CreateCurse(coureName.text, courseDesc.text, (NetworkManager.WSCourse course) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                }));
                break;
        }
        // The fields are cleared right after the coroutine starts; their texts were already passed
        // as arguments, so the request keeps them.
        coureName.text = "";
        courseDesc.text = "";
    }
}
