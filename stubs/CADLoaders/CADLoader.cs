// Stand-in for the CAD loader library (outside package): loads a file with the parser of its
// format; a format no parser reads gives an empty model.
using System.Collections.Generic;
using BasicLoader;
using BasicLoader.Interface;

namespace CADLoader
{
    public class CADLoader
    {
        private readonly List<IParser> parsers;

        public CADLoader(List<IParser> parsers)
        {
            this.parsers = parsers;
        }

        public IModel Load(CADType type, StreamLoader loader)
        {
            IParser parser = parsers.Find(p => p.Type == type);
            return parser == null ? new Model() : parser.Parse(loader);
        }
    }
}
