using UnityEngine;
using ViveHandTracking;

/// <summary>
/// This class holds the current gaze target GameObject
/// and passes it on to the hand tracking renderers.
///
/// This is originally "GazePickupInteractable.cs",
/// split out to keep that class more modular.
/// </summary>
public class GazePickupHelper : MonoBehaviour
{
    private ThrowableCanDisable lastThrowable;  // Last target gameObject.

    public static GazePickupHelper instance;   // Singleton GazePickupHelper object.

    #region Mask Hand Look up

    internal HackedHand htLeft, htRight;    // Two Mask Hands.

    #endregion

    #region Parameters

    public Transform Crosshair;
    #endregion

    public GameObject target;   // Gameobject of current gaze target.
    private ViveHandTracking.ModelRenderer[] htRenderers;

    #region Debug

    public bool logHit = false;

    #endregion


    private void Awake()
    {
        // The first instance to wake keeps the static slot; a later duplicate removes only this
        // component, not its GameObject, so other components on it stay alive.
        if (!instance)
            instance = this;
        else
            Destroy(this);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both mask hand objects must exist by name at Start, otherwise Find returns null and
        // GetComponent throws.
        htLeft = GameObject.Find("LeftHandModelMask").GetComponent<HackedHand>();
        htRight = GameObject.Find("RightHandModelMask").GetComponent<HackedHand>();

        // Collected once at Start, so renderers created later never receive gaze targets.
        htRenderers = FindObjectsOfType<ViveHandTracking.ModelRenderer>();
    }


        
    [SerializeField] private float magnetDistance = 0.01f;

    void FixedUpdate()
    {
        // The gaze target is the first collider on the crosshair's forward ray.
        if (Crosshair)
            UpdateTargets(Physics.Raycast(Crosshair.position, Crosshair.forward, out RaycastHit hit) ? hit.collider.gameObject : null);
    }


    /// <summary>
    /// Set current target (gazing) GameObject.
    /// Also set state of MaskHands' ModelRenderer.
    /// </summary>
    private void UpdateTargets(GameObject target)
    {
        this.target = target;
        // Guards against calls made before Start has filled the renderer list.
        if (htRenderers != null)
        {
            foreach (var htR in htRenderers) htR?.GazeTargetUpdate(target);
        }
    }

}
