/*
 * Hands the alpha and standard materials and the skinned mesh to the sibling ModelRenderer at
 * Start, then forwards colour changes to it.
 */
using NaughtyAttributes;
using UnityEngine;
using ViveHandTracking;

public class HandColorer : MonoBehaviour
{
    public SkinnedMeshRenderer smr;

    public Material alpha;
    public Material standard;

    private ModelRenderer mr;

    private void Start()
    {
        mr = GetComponent<ModelRenderer>();
        mr.SetMaterials(alpha, standard);
        mr.SetSMR(smr);
    }

    public void ChangeColor(Color value)
    {
        mr.ChangeColor(value, false);
    }

    [Button]
    private void teszt()
    {
        ChangeColor(Color.red);
    }
}
