using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// A dialog row: shows a path's file name and, when clicked, hands the path to its delegate.
    /// </summary>
    public class pb_SaveDialogButton : MonoBehaviour
    {
        private Callback<string> onClick;
        private string path;

        public void SetDelegateAndPath(Callback<string> onClick, string path)
        {
            this.onClick = onClick;
            this.path = path;

            Text label = GetComponentInChildren<Text>();
            if (label != null)
                label.text = Path.GetFileName(path);

            Button button = GetComponent<Button>();
            if (button == null)
                button = gameObject.AddComponent<Button>();
            button.onClick.RemoveListener(OnClick);
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (onClick != null)
                onClick(path);
        }
    }
}
