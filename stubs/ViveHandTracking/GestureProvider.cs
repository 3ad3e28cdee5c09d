// Stand-in for Vive Hand Tracking (outside package): the hands seen this frame; null while a hand
// is not seen. The host sets them.
namespace ViveHandTracking
{
    public static class GestureProvider
    {
        public static GestureResult LeftHand { get; set; }

        public static GestureResult RightHand { get; set; }
    }
}
