using System;
using GILES.Serialization;
using UnityEngine;

/// <summary>
/// Plain view of one saved scene node (as pb_SceneNode writes it): its pose and the Positioner's
/// final pose and tolerances, for JSONPositioner.
/// </summary>
[Serializable]
public class SceneNode
{
    public pb_Transform transform;
    public Vector3 localPos;
    public Vector3 finalpos;
    public Vector3 finalrot;
    public float tolp;
    public float tolr;
}
