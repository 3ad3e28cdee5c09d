// Stand-in for the Unity engine: Sprite, a picture asset (nothing is drawn).
namespace UnityEngine
{
    public class Sprite : Object { }
}
