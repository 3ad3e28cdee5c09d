// Stand-in for the Unity engine: Rigidbody (its state is kept; the stand-in's physics does not move bodies).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }
}
