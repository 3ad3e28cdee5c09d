using UnityEngine;

/// <summary>
/// Shows a 3D preview of asset: copies of its meshes (no colliders or scripts) under previewRoot,
/// framed by previewCamera when there is one; with spin the copy turns slowly.
/// </summary>
public class GameObjectPreview : MonoBehaviour
{
    public GameObject asset;
    public Transform previewRoot;
    public Camera previewCamera;
    public float spinSpeed = 30f;

    GameObject preview;
    bool spin;

    public void Initialize(bool spin)
    {
        this.spin = spin;
        if (!asset)
        {
            return;
        }

        preview = new GameObject(asset.name + "_preview");
        preview.transform.SetParent(previewRoot, false);
        foreach (MeshFilter filter in asset.GetComponentsInChildren<MeshFilter>(true))
        {
            MeshRenderer source = filter.GetComponent<MeshRenderer>();
            if (!source)
            {
                continue;
            }
            GameObject part = new GameObject(filter.name);
            part.transform.SetParent(preview.transform, false);
            // The parts keep their pose relative to the asset's root.
            part.transform.localPosition = asset.transform.InverseTransformPoint(filter.transform.position);
            part.transform.localRotation = Quaternion.Inverse(asset.transform.rotation) * filter.transform.rotation;
            part.transform.localScale = filter.transform.lossyScale;
            part.AddComponent<MeshFilter>().sharedMesh = filter.sharedMesh;
            part.AddComponent<MeshRenderer>().sharedMaterials = source.sharedMaterials;
        }

        if (!previewCamera)
        {
            return;
        }
        Bounds bounds = new Bounds(preview.transform.position, Vector3.zero);
        foreach (Renderer r in preview.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(r.bounds);
        }
        previewCamera.transform.position = bounds.center - previewCamera.transform.forward * (bounds.extents.magnitude * 2f + 0.1f);
    }

    /// <summary>
    /// Enabled the first time with its asset set and nothing shown yet, it shows the asset.
    /// </summary>
    void Start()
    {
        if (!preview)
        {
            Initialize(spin);
        }
    }

    public void ReInitialize()
    {
        if (preview)
        {
            DestroyImmediate(preview);
        }
        Initialize(spin);
    }

    void Update()
    {
        if (spin && preview)
        {
            preview.transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
        }
    }
}
