/*
 * Inspector buttons that compute position and rotation differences between two assigned objects
 * and store them in serialized fields for reading in the editor.
 */
using NaughtyAttributes;
using GILES;
using UnityEngine;

public class OffsetCalcEditor : MonoBehaviour
{

    [SerializeField]
    GameObject object1; 
    [SerializeField]
    GameObject object2;
    [SerializeField]
    Vector3 posOffset;
    [SerializeField]
    Vector3 rotOffset;

    [Button]
    void CalcLocalOffset()
    {
        posOffset = object1.transform.localPosition - object2.transform.localPosition;
        // Euler angles are subtracted component by component without wrapping, e.g. 10 minus 350
        // gives -340 rather than 20.
        rotOffset = object1.transform.localEulerAngles - object2.transform.localEulerAngles;
    }

    [Button]
    void CalcOffset()
    {
        posOffset = object1.transform.position- object2.transform.position;
        rotOffset =object1.transform.eulerAngles - object2.transform.eulerAngles;
    }

    [Button]
    void Teszt()
    {
        posOffset = object1.transform.InverseTransformPoint(object1.transform.TransformPoint(object1.GetComponent<OffsetHolder>().Offset) + new Vector3(0.09557879f, 0.0415355f, -0.03072583f));
    }
}
