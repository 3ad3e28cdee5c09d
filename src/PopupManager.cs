using GILES;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message window with a title and a text, each given as a translation key or plain text.
/// </summary>
public class PopupManager : pb_MonoBehaviourSingleton<PopupManager>
{
    [SerializeField]
    Text titleUi;
    [SerializeField]
    Text textUi;
    [SerializeField]
    GameObject popupWindow;

    public void ShowPopup(string title, string message)
    {
        if (!popupWindow)
            return;
        titleUi.text = title.T();
        textUi.text = message.T();
        popupWindow.SetActive(true);
    }
}
