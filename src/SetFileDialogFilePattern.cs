using UnityEngine;
using GILES.Interface;

public class SetFileDialogFilePattern : MonoBehaviour
{
    public string pattern = "*";
    public pb_FileDialog FileDialog;



    // Start is called before the first frame update
    void Start()
    {
        // Falls back to a dialog on the same object when none is assigned.
        if (!FileDialog)
        {
            FileDialog = GetComponent<pb_FileDialog>();
        }
        FileDialog.filePattern = pattern;
    }
}
