// Stand-in for Vive Hand Tracking (outside package): one detected hand; no camera detects hands
// here, so none exists unless the host makes one.
namespace ViveHandTracking
{
    public class GestureResult
    {
    }
}
