// Stand-in for the CAD loader library (outside package): makes the sources parsers read from.
using System.IO;

namespace BasicLoader
{
    public static class LoaderFactory
    {
        public static StreamLoader CreateStreamLoader(Stream stream)
        {
            return new StreamLoader(stream);
        }
    }
}
