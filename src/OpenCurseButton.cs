/*
 * Turns a course list button into an opener. For a plain user it opens the course folder named by
 * the button's label and marks the matching training as in progress. Other access levels see that
 * user's statistics for the course.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenCurseButton : MonoBehaviour
{
    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(() =>
       {
           openCurse();
       });
    }

    public void openCurse()
    {
        var user = SavedUser.instance.currentUser.Value;
        var courseName = this.GetComponentInChildren<Text>().text;
        var dialogPrefab = this.GetComponent<MenuLoadScene>().dialogPrefab;
        // The path is the working directory joined with the label text, so the label must match
        // the folder name exactly.
        var coursePath = System.IO.Directory.GetCurrentDirectory() + "/" + courseName;
        if (user.Access == UserManager.UserType.User)
        {
            this.GetComponent<MenuLoadScene>().Open(coursePath);
            var trainings = SavedUser.instance.currentUser.Value.addedTrainings;
            for (int i = 0; i < trainings.Count; i++)
            {
                var training = SavedUser.instance.currentUser.Value.addedTrainings[i];
                if (trainings[i].TrainingName == courseName)
                {
                    training.Status = "Folyamatban";
                    training.ModificationDate = System.DateTime.Now.Date;
                    SavedUser.instance.currentUser.Value.addedTrainings[i] = training;
                    // The user is saved and the course list rebuilt for each matching entry.
                    UserManager.instance.UpdateUser(user);
                    UserManager.instance.PopulateCurseList(user);
                }
            }
        }
        else
        {
             UserStatManager.instance.ShowStats(user, courseName);
        }


    }


    void Update()
    {

    }
}
