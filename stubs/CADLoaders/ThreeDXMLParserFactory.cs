// Stand-in for the CAD loader library (outside package): the 3DXML parser, which is not read here.
using BasicLoader;
using BasicLoader.Interface;
using CADLoader;

namespace ThreeDXMLLoader
{
    public static class ParserFactory
    {
        public static IParser Create()
        {
            return new UnreadFormatParser(CADType.ThreeDXML);
        }
    }
}
