/*
 * Shows and hides one popup window and sets its main text; HideAfter hides it after a delay
 * through a coroutine on this component.
 */
using UnityEngine;
using UnityEngine.UI;
using GILES;
using System;
using System.Collections;


public class VRPopupManager : pb_MonoBehaviourSingleton<VRPopupManager>
{
    [SerializeField] private GameObject popupWindow;
    [SerializeField] private Text popupText;
    
    [SerializeField] private Text popUpTitle;
    [SerializeField] private Text popupTextCurrent;
    [SerializeField] private Text popupTextPBest;
    [SerializeField] private Text popupTextBest;
    [SerializeField] private Text popupTextAvg;
    [SerializeField] private Text popupTextAcc;
    [SerializeField] private Text popupTextFoc;
    [SerializeField] private Text popupTextOVT;
    [SerializeField] private Text popupUser;

    
    public void ShowPopup()
    {
        popupWindow.SetActive(true);
    }
    
    public void HideAfter(float seconds)
    {
        // Each call schedules its own hide, and ShowPopup cancels none of them; the coroutine
        // stops if this object is deactivated first.
        StartCoroutine(DelayAction(HidePopup, seconds));
    }

    public void HidePopup()
    {
        popupWindow.SetActive(false);
    }

    public void SetText(string value)
    {
        popupText.text = value;
    }

    IEnumerator DelayAction(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
