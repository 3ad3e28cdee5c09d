// Stand-in for the Unity engine: fonts, text anchors and styles (no glyphs; nothing is drawn).
namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4 }

    public enum FontStyle { }

    public sealed class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname };
    }
}
