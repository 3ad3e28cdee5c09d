// Stand-in for B83's Win32 file-drop helper (outside package): a screen point of a file drop.
namespace B83.Win32
{
    public struct POINT
    {
        public int x;
        public int y;
    }
}
