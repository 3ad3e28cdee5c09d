/*
 * Modal dialog that lists every ToolGO in the scene as styled rows and passes the chosen object to
 * save listeners. UpdateDirectoryContents rebuilds the rows, and each row calls SetFile with its
 * object's name. SetFile fills the file field and looks up the matching object as selectedGo. The
 * Save and Cancel buttons invoke the registered callbacks and then hide the modal window.
 * Initialize wires those buttons once, from Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace GILES.Interface
{
    public class pb_ToolDialog : MonoBehaviour
    {
        public GameObject scrollContent;

        public Button saveButton;
        public Button cancelButton;

        public InputField directoryCrumbsField;
        public InputField fileInputField;

        public string currentDirectory;

        public pb_SaveDialogButton rowButtonPrefab;

        public pb_GUIStyle oddRowStyle;
        public pb_GUIStyle evenRowStyle;

        /// <summary>
        /// Multicast delegates; each Add method chains a new listener after any already registered
        /// instead of replacing them.
        /// </summary>
        public Callback<GameObject> OnSave;
        public Callback OnCancel;

        public GameObject selectedGo;
        public GameObject selectedLine;

        /// <summary>
        /// Guards Initialize so the button listeners are wired only once.
        /// </summary>
        private bool mInitialized = false;
        
        public void AddOnSaveListener(Callback<GameObject> listener)
        {
            if (OnSave != null)
                OnSave += listener;
            else
                OnSave = listener;
        }

        public void AddOnCancelListener(Callback listener)
        {
            if (OnCancel != null)
                OnCancel += listener;
            else
                OnCancel = listener;
        }

        void Awake()
        {
            if (!mInitialized)
                Initialize();
        }

        void Initialize()
        {
            mInitialized = true;

            // Clearing first leaves each button calling only Cancel or Save, dropping any
            // listeners that came with the scene or prefab.
            cancelButton.onClick.RemoveAllListeners();
            saveButton.onClick.RemoveAllListeners();

            cancelButton.onClick.AddListener(Cancel);
            saveButton.onClick.AddListener(Save);
        }

        /**
         * Fill the scroll area with one row for each tool in the scene.
         */
        public void UpdateDirectoryContents(string selected = "")
        {
            // FindObjectsOfType returns only active ToolGO objects, so inactive ones get no row.
            var files = FindObjectsOfType<ToolGO>();

            // The content stays inactive while old rows are destroyed and new ones added, and is
            // reactivated at the end.
            scrollContent.SetActive(false);

            ClearScrollRect();

            int index = 0;
            for (int i = 0; i < files.Length; i++)
            {
                pb_SaveDialogButton go = Instantiate(rowButtonPrefab);

                go.SetDelegateAndPath(SetFile, files[i].name);

                pb_GUIStyleApplier style = go.GetComponent<pb_GUIStyleApplier>();

                // Rows alternate styles: the first (index 0) gets evenRowStyle, the second
                // oddRowStyle, and so on.
                style.style = (index++ % 2 == 0) ? evenRowStyle : oddRowStyle;

                style.ApplyStyle();

                go.transform.SetParent(scrollContent.transform);

                // selectedLine ends as the last row whose name equals selected; if none matches,
                // it keeps its earlier value.
                if (selected == files[i].name)
                    selectedLine = go.gameObject;
            }

            scrollContent.SetActive(true);
        }

        void ClearScrollRect()
        {
            foreach (Transform row in scrollContent.transform)
            {
                pb_ObjectUtility.Destroy(row.gameObject);
            }
        }

        /// <summary>
        /// True only for a non-empty path naming a directory that exists.
        /// </summary>
        bool ValidDir(string dir)
        {
            return !string.IsNullOrEmpty(dir) && Directory.Exists(dir);
        }

        /// <summary>
        /// Keeps only the file-name part of path. The first ToolGO whose name, raw or after
        /// Macro.StripPath, equals it becomes selectedGo. If none matches, selectedGo keeps its
        /// previous value.
        /// </summary>
        public void SetFile(string path)
        {
            fileInputField.text = System.IO.Path.GetFileName(path);
            foreach (var file in GameObject.FindObjectsOfType<ToolGO>())
            {
                if (file.name == fileInputField.text || Macro.StripPath(file.name) == fileInputField.text)
                {
                    selectedGo = file.gameObject;
                    break;
                }
            }
        }

        /// <summary>
        /// Listeners run before the window hides.
        /// </summary>
        public void Cancel()
        {
            if (OnCancel != null)
                OnCancel();

            pb_ModalWindow.Hide();
        }

        /// <summary>
        /// Passes selectedGo, which may still be null if no row matched, to the listeners. The
        /// window hides whether or not any listener is registered.
        /// </summary>
        public void Save()
        {
            if (OnSave != null)
                OnSave(selectedGo);
            else
                Debug.LogWarning("File dialog was dismissed by user but no callback is registered to perform the action!");

            pb_ModalWindow.Hide();
        }
    }
}
