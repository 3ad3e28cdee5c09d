/*
 * Saves the text of an input field, with its text and background colors, as a .hlp file picked in
 * a dialog rooted at StreamingAssets. The file is then handed to FileDragAndDrop as if dropped,
 * and the prefab browser reloads one frame later.
 */
using GILES;
using GILES.Interface;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SaveHelpButton : pb_ToolbarButton
{
    public override string tooltip
    {
        get { return Macro.T("BTN_SAVE_HELP"); }
    }

    public pb_FileDialog dialogPrefab;
    public TMP_InputField inField;
    public void OpenSavePanel()
    {
        pb_FileDialog dialog = Instantiate(dialogPrefab);
        dialog.SetDirectory(Application.streamingAssetsPath);
        dialog.isFileBrowser = true;
        dialog.filePattern = "*.hlp";
        dialog.AddOnSaveListener(new Callback<string>(OnSave));
        pb_ModalWindow.SetContent(dialog.gameObject);
        pb_ModalWindow.SetTitle("BTN_SAVE_HELP");
        pb_ModalWindow.Show();
    }

    void OnSave(string path)
    {
        Color col = inField.textComponent.color;
        Color bg = inField.gameObject.GetComponent<UnityEngine.UI.Image>().color;
        // The file holds text RGBA then background RGBA, each float followed by a colon, then a
        // newline and the text. White on black gives 1:1:1:1:0:0:0:1: with the text on the next
        // line.
        File.WriteAllText(path + (path.EndsWith(".hlp") ? "" : ".hlp"), col.r + ":" + col.g + ":" + col.b + ":" + col.a + ":" +
            bg.r + ":" + bg.g + ":" + bg.b + ":" + bg.a + ":" + $"\n{inField.text}");
        // The extension is added only when missing, matching the name written above.
        FindObjectOfType<FileDragAndDrop>().OnFiles(new List<string>() { path + (path.EndsWith(".hlp") ? "" : ".hlp") }, new B83.Win32.POINT() { x = -1, y = -1 });

        StartCoroutine(WaitOneReload());
    }

    IEnumerator WaitOneReload()
    {
        yield return null;
        pb_PrefabBrowser.instance.ReloadAll();
    }
    string TimeStamp()
    {
        DateTime t = System.DateTime.Now;
        return string.Format("{0}-{1:D2}-{2:D2}T{3:D2}:{4:D2}:{5:D2}.{6:D3}Z",
                t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond);
    }
}
