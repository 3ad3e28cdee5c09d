using UnityEngine;

/// <summary>
/// Marks a part that came from a CAD import (RuntimeCADLoader).
/// </summary>
public class AutoStageItem : MonoBehaviour
{
}
