/*
 * Stores vertex edits for the current model under a single static instance. Save writes them as
 * index;x;y;z lines to a .mod file, passes the same text to the file importer, clears the edits
 * and destroys the model. Cancel clears and destroys without writing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelEditorLogicManager : MonoBehaviour
{
    public static ModelEditorLogicManager instance;

    public GameObject currentModel;

    /// <summary>
    /// Keyed by vertex index, so editing an index again replaces its earlier position.
    /// </summary>
    Dictionary<int, Vector3> editedVertexes = new Dictionary<int, Vector3>();

   private void Awake()
    {  
        if (!instance)
        {
            instance = this;
            return;
        }
        // Removes only this duplicate component, not its GameObject.
        Destroy(this);
    }

    public void SetVertex(List<int> vertexIndex, Vector3 position){
        if(editedVertexes == null){
            editedVertexes = new Dictionary<int, Vector3>();
        }

        foreach (var item in vertexIndex)
        {
            if(editedVertexes.ContainsKey(item)){
                editedVertexes[item] = position;
            }else{
                editedVertexes.Add(item,position);
            }
        }
        
    }

    public void Save(){
        string saveContent = "";
        if(System.IO.File.Exists(currentModel.name + ".mod")){
            System.IO.File.Delete(currentModel.name + ".mod");
        }
        
        foreach (var item in editedVertexes)
        {
            // Each coordinate is written with four decimals, so index 3 at (1, 0.5, -2) gives
            // "3;1.0000;0.5000;-2.0000;".
            System.IO.File.AppendAllText(currentModel.name + ".mod",$"{item.Key};{item.Value.x:F4};{item.Value.y:F4};{item.Value.z:F4};\n");
            saveContent += $"{item.Key};{item.Value.x:F4};{item.Value.y:F4};{item.Value.z:F4};\n";
        }

        editedVertexes = new Dictionary<int, Vector3>();

        CanvasManager.instance.SwitchToMain();
        FileDragAndDrop.instance.OnFileData(System.Text.Encoding.UTF8.GetBytes(saveContent),currentModel.name + ".mod","", new NetworkManager.WSFile {}, false, true);

        Destroy(currentModel);

        GILES.pb_SceneCamera.Focus(Vector3.zero, 5);
    }

    public void Cancel(){
        editedVertexes = new Dictionary<int, Vector3>();

        CanvasManager.instance.SwitchToMain();
        Destroy(currentModel);
    }
    
}
