/*
 * Shows the current user's added trainings three per page on three buttons and opens the chosen
 * one. Start fills page one and shows the page switchers only when there are more than three
 * trainings. SelectCourse records the picked button. StartSelected looks up a file named after
 * that button's text and passes the first match to MenuLoadScene. Changing page clears the
 * selection, so a course must be picked again on the new page.
 */
using GILES;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Control course selection in waiting room scene
/// </summary>
public class WaitingRoomManager : MonoBehaviour
{

    public GameObject[] pageswitchers;
    public Text pageNumber;
    /// <summary>
    /// Entries 0 to 2 are used, one per button position on a page.
    /// </summary>
    public Text[] buttonTexts;

    int pageIndex = 0;
    int maxPages;
    [NaughtyAttributes.Button] public void Start()
    {
        bool pagesNeeded = false;
        // Runs only when a user is set and has a training list; otherwise the switchers stay
        // hidden and the buttons keep their scene text.
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.currentUser is UserManager.User user)
        {
            if (user.addedTrainings != null)
            {
                // Slots 1 and 2 are blanked first so a short list leaves them empty; slot 0 is
                // rewritten only when the list has an entry.
                buttonTexts[1].text = "";
                buttonTexts[2].text = "";
                for (int i = 0; i < user.addedTrainings.Count; i++)
                {
                    if (i > 2) break;
                    UserManager.AddedTrainings at = user.addedTrainings[i];
                    buttonTexts[i].text = at.TrainingName;
                }
                pagesNeeded = user.addedTrainings.Count > 3;

                // Ceiling of count / 3, at least 1: 7 trainings give (7 + 2) / 3 = 3 pages, and
                // none gives 1.
                maxPages = Mathf.Max(1, (user.addedTrainings.Count + 2) / 3);
                pageNumber.text = $"1/{maxPages}";
            }
        }
        foreach (GameObject pageSwitcher in pageswitchers)
        {
            pageSwitcher.gameObject.SetActive(pagesNeeded);
        }
    }

    /// <summary>
    /// Button index on the current page, or -1 when nothing is chosen.
    /// </summary>
    private int selected = -1;

    /// <summary>
    /// Opens the selected course
    /// </summary>
    public void StartSelected()
    {
        if (selected == -1)
            return;

        // Course file is found by a path ending in the button's training name, searched through
        // the whole folder of the running executable. Nothing opens if no file matches.
        var jsonPath = GetFilesFullPath(new[] { buttonTexts[selected].text }, SearchOption.AllDirectories);
        Debug.Log("jsonPath: " + jsonPath.FirstOrDefault());
        if (jsonPath.Count == 0)
            return;
        FindObjectOfType<MenuLoadScene>().Open(jsonPath[0]);
    }

    public void SelectCourse(int index)
    {
        Debug.Log("SELECTED: " + index);
        selected = index;
    }


    public void OnPreviousPage()
    {
        // The decrement is undone on the first page, so nothing changes there.
        pageIndex--;
        if (pageIndex < 0)
        {
            pageIndex++;
        }
        else
        {
            selected = -1;
            pageNumber.text = $"{pageIndex + 1}/{maxPages}";

            UserManager.User user = pb_MonoBehaviourSingleton<SavedUser>.instance.currentUser.Value;
            List<UserManager.AddedTrainings> trainings = user.addedTrainings;
            int j = 0;
            // Slots are filled from trainings[pageIndex * 3]; a page before the last holds three
            // trainings, so all three slots are rewritten.
            for (int i = pageIndex * 3; i < trainings.Count; i++)
            {
                if (j > 2) break;
                UserManager.AddedTrainings at = trainings[i];
                buttonTexts[j].text = at.TrainingName;
                j++;
            }
        }
    }

    public void OnNextPage()
    {
        pageIndex++;
        // pageIndex is zero-based, so the last page is maxPages − 1.
        if (pageIndex > maxPages - 1)
        {
            pageIndex--;
        }
        else
        {
            selected = -1;
            pageNumber.text = $"{pageIndex + 1}/{maxPages}";

            UserManager.User user = pb_MonoBehaviourSingleton<SavedUser>.instance.currentUser.Value;
            List<UserManager.AddedTrainings> trainings = user.addedTrainings;
            int j = 0;
            for (int i = pageIndex * 3; i < trainings.Count; i++)
            {
                if (j > 2) break;
                UserManager.AddedTrainings at = trainings[i];
                buttonTexts[j].text = at.TrainingName;
                j++;
            }
            // The last page may hold one or two trainings, and its unused slots are blanked. With
            // 7 trainings, page 3 puts trainings[6] in slot 0 and clears slots 1 and 2.
            if (j == 1)
            {
                buttonTexts[1].text = "";
                buttonTexts[2].text = "";
            }
            if (j == 2)
            {
                buttonTexts[2].text = "";

            }
        }
    }
    //Getting path for the files in App folder (OmniViewerVR)
    List<string> GetFilesFullPath(string[] files, SearchOption searchOption = SearchOption.AllDirectories)
    {
        //Current process path
        string fileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        Debug.Log("fileName: " + fileName);
        Debug.Log("filePath: " + Path.GetDirectoryName(fileName));
        // Lists every file under the executable's folder and keeps those whose path ends in a
        // separator and one of the given names; each file is added at most once.
        var dirFiles = Directory.EnumerateFiles(Path.GetDirectoryName(fileName), "*", searchOption).ToList();
        List<string> fileFullPath = new List<string>();
        foreach (var file in dirFiles)
        {
            foreach (var f in files)
            {
                // Prefixing the separator requires the whole file name to match: for a.json,
                // dir/a.json matches but dir/ba.json does not.
                if (file.EndsWith(Path.DirectorySeparatorChar + f))
                {
                    fileFullPath.Add(file);
                    break;
                }
            }
        }

        return fileFullPath;
    }
}
