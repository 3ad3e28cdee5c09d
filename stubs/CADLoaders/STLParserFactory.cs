// Stand-in for the CAD loader library (outside package): makes the STL parser.
using BasicLoader.Interface;

namespace STLLoader
{
    public static class ParserFactory
    {
        public static IParser Create()
        {
            return new StlParser();
        }
    }
}
