/*
 * Saves the course's files to the server in one coroutine. It gathers the UploadedFile components
 * under the drag-and-drop parent and fetches the course and global file lists. Then it deletes,
 * re-sends or uploads each file depending on what the server lists. Names queued through
 * QueueDelete are removed first and skipped later, the tag data is replaced at the end, and the
 * ids collected along the way are linked to the course in one final call. Network calls are
 * yielded one after another, and later steps read the lists and flags that earlier callbacks set.
 * A popup reports success or failure at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class UploadLevelObjects : MonoBehaviour
{
    /// <summary>
    /// Set to whichever instance ran Awake last; null before any Awake runs.
    /// </summary>
    public static UploadLevelObjects instance;
    private void Awake()
    {
        instance = this;
    }

    #region Upload

    public UnityEvent onUploaded = new UnityEvent();

    /// <summary>
    /// Names wait here until UploadAllFiles finishes its deletes and clears them; the early return
    /// when there is no network keeps them queued for the next save.
    /// </summary>
    private readonly List<string> filesToDelete = new List<string>();

    public void QueueDelete(string fileName)
    {
        filesToDelete.Add(fileName);
    }

    public IEnumerator UploadAllFiles()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupManager.instance.ShowPopup("NO_NETWORK", "NO_NETWORK_MESSAGE");
            yield break;
        }

        // The true argument includes inactive children, so hidden files are processed as well;
        // only the later reuse of existing global ids requires the object to be active.
        Transform parent = FindObjectOfType<FileDragAndDrop>().paretnObject.transform;
        UploadedFile[] uploadedFiles = parent.GetComponentsInChildren<UploadedFile>(true);
        List<int> usedFileIDs = new List<int>();
        // Set by any upload, delete or link request that fails, so the end says the save failed.
        bool failed = false;
        // Starts empty so the later merge, ToList and searches still have a list if the course
        // request reports an error instead of calling back.
        NetworkManager.WSFile[] currentlyUploadedFiles = new NetworkManager.WSFile[0] { };

        yield return NetworkManager.instance.GetAllFilesForThisCourse((NetworkManager.WSFiles files) =>
        {
            currentlyUploadedFiles = files.files;
        }, Debug.LogError);

        // Global files are appended to the course list; when the course list is null the global
        // list is used alone.
        yield return NetworkManager.instance.GetGlobalFiles((NetworkManager.WSFiles files) =>
            {
                Debug.Log("currentlyUploadedFiles: ");
                Debug.Log(ToStr(currentlyUploadedFiles));
                if (currentlyUploadedFiles != null)
                {
                    Debug.Log("CUF1");

                    var cufList = currentlyUploadedFiles.ToList();
                    Debug.Log("CUF2");

                    cufList.AddRange(files.files);
                    Debug.Log("CUF3");

                    currentlyUploadedFiles = cufList.ToArray();
                    Debug.Log("CUF4!");
                }
                else
                {
                    currentlyUploadedFiles = files.files;
                }
            }
        );

        // This list copy is filtered as queued deletes run, while the array keeps every fetched
        // entry and is still the one used to look up ids of queued deletes.
        List<NetworkManager.WSFile> currentlyUploadedFilesList = currentlyUploadedFiles.ToList();

        // A stored tag file is removed here because a fresh one is uploaded after all other files.
        if (currentlyUploadedFiles.FirstOrDefault(x => x.fileName == "globalTags.gtag") != default)
        {
            int fileIdToDelete = currentlyUploadedFiles.First(x => x.fileName == "globalTags.gtag").id;
            yield return NetworkManager.instance.DeleteFileById(fileIdToDelete, () =>
            {
                Debug.Log("File delete OK! (gtag)");
            }, () => failed = true);
        }

        foreach (string filetodel in filesToDelete)
        {
            yield return NetworkManager.instance.DeleteFileById(GetFileId(currentlyUploadedFiles, filetodel), () =>
            {
                Debug.Log("File delete OK! (" + filetodel + ")");
            }, () => failed = true);
            // Drops entries whose stripped name matches the deleted one. For example, queuing
            // "model.obj" deletes server entry "model.obj" and removes it here, so a local
            // "model.obj" no longer counts as uploaded and falls to the branch that skips queued
            // names.
            currentlyUploadedFilesList = currentlyUploadedFilesList
                .Where(x => StripPath(x.fileName) != StripPath(filetodel) && StripPath(x.GetFileName()) != StripPath(filetodel))
                .ToList();
        }

        foreach (UploadedFile file in uploadedFiles)
        {
            // Matching compares both the server fileName and GetFileName's result with the local
            // name stripped of any folder path.
            if (HasThisFileUploaded(currentlyUploadedFilesList.ToArray(), file))
            {
                Debug.Log("File " + file.fileName + " already uploaded...");

                // Set once a new id is recorded for this file, which stops the global conversion
                // and the id reuse below from running for the same file.
                bool gotadded = false;
                if (file.fileName.EndsWith(".qiz") || file.fileName.EndsWith(".hlp"))
                {
                    //Updating data and global status
                    int fileIdToDelete = GetFileId(currentlyUploadedFilesList.ToArray(), file);
                    // Quiz and help files are deleted and re-sent so that edited modelData reaches
                    // the server; the new copy keeps the file's global flag and is linked by its
                    // new id.
                    yield return NetworkManager.instance.DeleteFileById(fileIdToDelete, () =>
                    {
                        Debug.Log("File delete OK!");
                    }, () => failed = true);

                    yield return NetworkManager.instance.UploadFileToCurrent(file.modelData, file.fileName, file.global, (NetworkManager.WSFile x) =>
                    {
                        Debug.Log("File '" + file.fileName + "' uploaded!");
                        usedFileIDs.Add(x.id);
                        gotadded = true;
                    }, () =>
                    {
                        Debug.LogError("File '" + file.fileName + "' FAILED to upload!");
                        failed = true;
                    });
                }


                // Runs only when the file is now global but its server entry was not: a local
                // "a.obj" newly marked global is deleted and sent again as global. FileWasGlobal
                // falls back to the file's own flag when no entry matches, so that case never
                // converts.
                if (!gotadded && file.global && !FileWasGlobal(currentlyUploadedFilesList, file))
                {
                    Debug.Log("Converting local file '" + file.fileName + "' to global!" + "\n Deleting local file:");
                    int fileIdToDelete = GetFileId(currentlyUploadedFilesList.ToArray(), file);
                    yield return NetworkManager.instance.DeleteFileById(fileIdToDelete, () =>
                    {
                        Debug.Log("File delete OK!");
                    }, () => failed = true);
                    Debug.Log("Uploading file as global:");
                    yield return NetworkManager.instance.UploadFileToCurrent(file.modelData, file.fileName, file.global, (NetworkManager.WSFile x) =>
                    {
                        Debug.Log("File '" + file.fileName + "' uploaded!");
                        usedFileIDs.Add(x.id);
                        gotadded = true;
                    }, () =>
                    {
                        Debug.LogError("File '" + file.fileName + "' FAILED to upload!");
                        failed = true;
                    });
                }
                // An already stored global file that was not re-sent keeps its existing id, but
                // only while its object is active; stored non-global files that were not re-sent
                // add no id at all.
                if (!gotadded && file.global && file.gameObject.activeInHierarchy)
                {
                    usedFileIDs.Add(GetFileId(currentlyUploadedFilesList.ToArray(), file));
                }
            }
            else
            {
                // The full local name is compared with each queued name without stripping paths,
                // so a queued file that is no longer listed on the server is not uploaded again.
                bool isInDelete = false;
                foreach (string filetodel in filesToDelete)
                {
                    if (file.fileName == filetodel)
                    {
                        isInDelete = true;
                        break;
                    }
                }
                if (!isInDelete)
                    yield return NetworkManager.instance.UploadFileToCurrent(file.modelData, file.fileName, file.global, (NetworkManager.WSFile x) =>
                    {
                        Debug.Log("File '" + file.fileName + "' uploaded!");
                        usedFileIDs.Add(x.id);
                    }, () =>
                    {
                        Debug.LogError("File '" + file.fileName + "' FAILED to upload!");
                        failed = true;
                    });
            }

        }
        // The queued deletes are done; a file added later under such a name is a new file.
        filesToDelete.Clear();

        // The tag data always goes up as a non-global file, and its id is not added to the ids
        // linked to the course.
        yield return NetworkManager.instance.UploadFileToCurrent(GlobalTagManager.instance.GetData(), "globalTags.gtag", false, () =>
        {
            Debug.Log("File 'globalTags.gtag' uploaded!");
        }, () =>
        {
            Debug.LogError("File 'globalTags.gtag' FAILED to upload!");
            failed = true;
        });

        LoadingManager.instance.HideWindow(false);

        if (usedFileIDs.Count > 0)
        {
            // SetFilesToCourse takes only a success callback, so linked stays false and the save
            // counts as failed when that callback does not run.
            bool linked = false;
            yield return NetworkManager.instance.SetFilesToCourse(usedFileIDs.ToArray(), () => linked = true);
            failed |= !linked;
        }
        if (failed)
            PopupManager.instance.ShowPopup("Save failed", "Some files could not be saved, please try again.");
        else
            PopupManager.instance.ShowPopup("Save Successful", "Course saved successfuly!");
    }

    /// <summary>
    /// Returns true on the first entry that matches by either name; an empty array gives false.
    /// </summary>
    private bool HasThisFileUploaded(NetworkManager.WSFile[] files, UploadedFile value)
    {
        foreach (NetworkManager.WSFile file in files)
        {
            if (file.fileName == StripPath(value.fileName) || file.GetFileName() == StripPath(value.fileName))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the global flag of the first matching server entry, or the file's own flag when none
    /// matches.
    /// </summary>
    private bool FileWasGlobal(List<NetworkManager.WSFile> files, UploadedFile value)
    {
        foreach (NetworkManager.WSFile file in files)
        {
            if (file.fileName == StripPath(value.fileName) || file.GetFileName() == StripPath(value.fileName))
            {
                return file.global;
            }
        }
        return value.global;
    }
    /// <summary>
    /// Uses the same two name tests as HasThisFileUploaded, so after a true result from it this
    /// finds an id; -1 means no entry matched.
    /// </summary>
    private int GetFileId(NetworkManager.WSFile[] files, UploadedFile value)
    {
        foreach (NetworkManager.WSFile file in files)
        {
            if (file.GetFileName() == StripPath(value.fileName) || file.fileName == StripPath(value.fileName))
            {
                return file.id;
            }
        }
        return -1;
    }
    /// <summary>
    /// Same search by a plain name; on no match it logs the name and the whole list before
    /// returning -1.
    /// </summary>
    private int GetFileId(NetworkManager.WSFile[] files, string fileName)
    {
        foreach (NetworkManager.WSFile file in files)
        {
            if (file.GetFileName() == StripPath(fileName) || file.fileName == StripPath(fileName))
            {
                return file.id;
            }
        }
        Debug.LogWarning("File '" + fileName + "' not found in currentlyUploadedFiles");
        Debug.LogWarning(ToStr(files));
        return -1;
    }
    /// <summary>
    /// Joins each entry's ToString with CRLF for logging; an empty array gives an empty string.
    /// </summary>
    private static string ToStr(NetworkManager.WSFile[] files)
    {
        string text = "";
        foreach (NetworkManager.WSFile item in files)
        {
            text += item + "\r\n";
        }
        return text;
    }

    /// <summary>
    /// Cuts everything through the last backslash, then through the last slash: "a\b/c.qiz" becomes
    /// "b/c.qiz", then "c.qiz". A name with neither is returned unchanged; a null name would throw.
    /// </summary>
    private string StripPath(string fullname)
    {
        string result = fullname;
        if (result.IndexOf('\\') != -1)
        {
            result = result.Remove(0, result.LastIndexOf('\\') + 1);
        }
        if (result.IndexOf('/') != -1)
        {
            result = result.Remove(0, result.LastIndexOf('/') + 1);
        }
        return result;
    }

    #endregion
}
