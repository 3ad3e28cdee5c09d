// Stand-in for the Unity engine: the padding of a layout group.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) { }
    }
}
