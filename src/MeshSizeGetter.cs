/*
 * Inspector button that logs the world-space bounds of this object's MeshRenderer.
 */
using UnityEngine;
using NaughtyAttributes;

public class MeshSizeGetter : MonoBehaviour
{
    [Button]
    private void GetSize(){
        Debug.Log(GetComponent<MeshRenderer>().bounds);
    }

}
