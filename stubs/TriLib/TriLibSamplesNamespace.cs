// Stand-in for TriLib (outside package): the files import its TriLibCore.Samples namespace but
// name none of its types; this empty class only makes the namespace exist.
namespace TriLibCore.Samples
{
    internal static class TriLibSamplesNamespace
    {
    }
}
