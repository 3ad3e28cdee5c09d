/*
 * Singleton that shows a yes/no popup with translated texts and runs one callback for the chosen
 * button. Callers call ShowPopup, then register callbacks with InvokeOnYes and InvokeOnNo. A click
 * runs that button's callback, removes only that button's listener, clears both stored callbacks
 * and hides the window.
 */
using GILES;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class YesNoPopupManager : pb_MonoBehaviourSingleton<YesNoPopupManager>
{
    [SerializeField]
    Text titleUi;
    [SerializeField]
    Text textUi;
    [SerializeField]
    Button yesButton;
    [SerializeField]
    Button noButton;
    [SerializeField]
    GameObject popupWindow;
    [SerializeField]
    CanvasGroup cg;

    Action onYes;
    Action onNo;

    /// <summary>
    /// Popup manager for the popup windows, to showing title and string properly in different languages
    /// </summary>
    public void ShowPopup(string title, string text)
    {
        titleUi.text = title.T();
        textUi.text = text.T();
        // The button labels fall back to the translations of the keys "YES" and "NO".
        yesButton.GetComponentInChildren<Text>().text = Macro.T("YES");
        noButton.GetComponentInChildren<Text>().text = Macro.T("NO");
        popupWindow.SetActive(true);
    }

    public void ShowPopup(string title, string text, string yes, string no)
    {
        titleUi.text = title.T();
        textUi.text = text.T();
        yesButton.GetComponentInChildren<Text>().text = yes.T();
        noButton.GetComponentInChildren<Text>().text = no.T();
        popupWindow.SetActive(true);
    }

    public void HidePopup()
    {
        popupWindow.SetActive(false);
    }


    /// <summary>
    /// Each call replaces the stored action and adds invokerYes as a listener.
    /// </summary>
    public void InvokeOnYes(Action action)
    {
        onYes = action;
        yesButton.onClick.AddListener(invokerYes);
    }

    /// <summary>
    /// The callback runs before the listener is removed and both stored callbacks are cleared, so
    /// any exception it throws skips the cleanup and leaves the popup open.
    /// </summary>
    void invokerYes() 
    {
        onYes?.Invoke();
        yesButton.onClick.RemoveListener(invokerYes);
        onYes = null;
        onNo = null;
        HidePopup();
    }

    public void InvokeOnNo(Action action)
    {
        onNo = action;
        noButton.onClick.AddListener(invokerNo);
    }

    /// <summary>
    /// After a no click, invokerYes stays attached to yesButton with onYes cleared. A later yes
    /// click then only removes it and hides the window.
    /// </summary>
    void invokerNo()
    {
        onNo?.Invoke();
        noButton.onClick.RemoveListener(invokerNo);
        onYes = null;
        onNo = null;
        HidePopup();
    }
}
