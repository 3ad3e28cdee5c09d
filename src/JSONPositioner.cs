/*
 * Records an object's starting pose and hash on Awake. Later it applies a SceneNode's saved local
 * pose and, when present, copies a target pose and tolerances into a Positioner on the same
 * object.
 */
using System;
using UnityEngine;

public class JSONPositioner : MonoBehaviour
{
    [HideInInspector] public Vector3 finalPos;
    [HideInInspector] public string Hash = "";
    [HideInInspector] public Vector3 worldPos;
    [HideInInspector] public Vector3 finalEulerAngle;

    private void Awake()
    {
        finalPos = transform.localPosition;
        worldPos = transform.position;
        finalEulerAngle = transform.localEulerAngles;
        // A hash set before Awake is kept; only an empty one is filled in.
        if (Hash == "") Hash = HashingManager.instance.GetHash4GameObject(gameObject, false);
    }

    public void PassData(SceneNode json)
    {
        if(json == null) return;
        try
        {
            transform.localRotation = json.transform.rotation;
            transform.localPosition = json.localPos;
            // A zero finalpos counts as unset, so no Positioner data is copied.
            if (json.finalpos != default(Vector3))
            {
                var positioner = GetComponent<Positioner>();
                if (positioner)
                {
                    positioner.FinalPosition = json.finalpos;
                    positioner.FinalRotation = json.finalrot;
                    positioner.TolerancePos = json.tolp;
                    positioner.ToleranceRot = json.tolr;
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
