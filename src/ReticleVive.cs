using UnityEngine;

/// <summary>
/// The VR pointer's reticle; VivePointer shows and hides its sprite.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class ReticleVive : MonoBehaviour
{
}
