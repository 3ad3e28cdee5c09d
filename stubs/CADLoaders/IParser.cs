// Stand-in for the CAD loader library (outside package): reads one file format into a model.
using CADLoader;

namespace BasicLoader.Interface
{
    public interface IParser
    {
        CADType Type { get; }

        IModel Parse(StreamLoader loader);
    }
}
