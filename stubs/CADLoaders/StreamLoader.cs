// Stand-in for the CAD loader library (outside package): the source a parser reads a file from.
using System.IO;

namespace BasicLoader
{
    public class StreamLoader
    {
        public Stream Stream { get; }

        public StreamLoader(Stream stream)
        {
            Stream = stream;
        }

        public void Close()
        {
            Stream.Dispose();
        }
    }
}
