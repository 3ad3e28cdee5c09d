/*
 * An inspector button that stores the tracker's position, expressed in this object's local space,
 * as the ModelRenderer's offset.
 */
using UnityEngine;
using ViveHandTracking;
[RequireComponent(typeof(ModelRenderer))]
public class TrackerOffsetHelperEditor : MonoBehaviour
{
    [NaughtyAttributes.Button]
    void SetOffset()
    {
        ModelRenderer mr = GetComponent<ModelRenderer>();
        mr.offset = mr.transform.InverseTransformPoint(mr.tracker.position);
    }
}
