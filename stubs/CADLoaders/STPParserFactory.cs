// Stand-in for the CAD loader library (outside package): the STEP parser, which is not read here.
using BasicLoader;
using BasicLoader.Interface;
using CADLoader;

namespace STPLoader
{
    public static class ParserFactory
    {
        public static IParser Create()
        {
            return new UnreadFormatParser(CADType.STEP);
        }
    }
}
