using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// Open/save dialog: lists the current folder's subfolders and, as a file browser, its files
    /// that match filePattern ("*.json|*.env": one of several patterns). A folder row opens the
    /// folder, a file row puts its name in the name field; Save hands the folder and name to the
    /// save listeners and closes the modal window.
    /// </summary>
    public class pb_FileDialog : MonoBehaviour
    {
        public GameObject scrollContent;
        public Button saveButton;
        public Button cancelButton;
        public InputField directoryCrumbsField;
        public InputField fileInputField;
        public pb_SaveDialogButton rowButtonPrefab;
        public pb_GUIStyle oddRowStyle;
        public pb_GUIStyle evenRowStyle;

        public string currentDirectory;
        public bool isFileBrowser;

        [SerializeField]
        private string _filePattern = "*";

        public Callback<string> OnSave;

        private bool started;

        public string filePattern
        {
            get { return _filePattern; }
            set
            {
                _filePattern = value;
                if (started)
                    UpdateDirectoryContents();
            }
        }

        void Awake()
        {
            if (saveButton != null)
                saveButton.onClick.AddListener(Save);
            if (cancelButton != null)
                cancelButton.onClick.AddListener(Cancel);
        }

        void Start()
        {
            started = true;
            UpdateDirectoryContents();
        }

        public void AddOnSaveListener(Callback<string> listener)
        {
            OnSave += listener;
        }

        public void SetDirectory(string directory)
        {
            currentDirectory = directory;
            if (started)
                UpdateDirectoryContents();
        }

        /// <summary>
        /// Rebuilds the rows for the current folder.
        /// </summary>
        public void UpdateDirectoryContents()
        {
            if (directoryCrumbsField != null)
                directoryCrumbsField.text = currentDirectory;

            if (scrollContent == null || rowButtonPrefab == null)
                return;

            foreach (Transform row in scrollContent.transform)
                pb_ObjectUtility.Destroy(row.gameObject);

            if (string.IsNullOrEmpty(currentDirectory) || !Directory.Exists(currentDirectory))
                return;

            int index = 0;
            foreach (string folder in Directory.GetDirectories(currentDirectory).OrderBy(f => f))
                AddRow(folder, SetDirectory, index++);

            if (!isFileBrowser)
                return;

            foreach (string file in MatchingFiles())
                AddRow(file, SetFile, index++);
        }

        /// <summary>
        /// The current folder's files that match one of the patterns, each once, by name.
        /// </summary>
        private IEnumerable<string> MatchingFiles()
        {
            return filePattern.Split('|')
                .SelectMany(pattern => Directory.GetFiles(currentDirectory, pattern.Trim()))
                .Distinct()
                .OrderBy(f => f);
        }

        private void AddRow(string path, Callback<string> onClick, int index)
        {
            pb_SaveDialogButton row = Instantiate(rowButtonPrefab);
            row.SetDelegateAndPath(onClick, path);

            pb_GUIStyleApplier styleApplier = row.GetComponent<pb_GUIStyleApplier>();
            if (styleApplier != null)
            {
                styleApplier.style = index % 2 == 0 ? evenRowStyle : oddRowStyle;
                styleApplier.ApplyStyle();
            }

            row.transform.SetParent(scrollContent.transform, false);
        }

        public void SetFile(string path)
        {
            fileInputField.text = Path.GetFileName(path);
        }

        public void Save()
        {
            string path = Path.Combine(currentDirectory ?? "", fileInputField != null ? fileInputField.text : "");

            if (OnSave != null)
                OnSave(path);

            pb_ModalWindow.Hide();
        }

        public void Cancel()
        {
            pb_ModalWindow.Hide();
        }
    }
}
