// Stand-in for NaughtyAttributes (outside package): when an inspector button can be pressed.
namespace NaughtyAttributes
{
    public enum EButtonEnableMode
    {
        Always
    }
}
