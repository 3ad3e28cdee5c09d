// Stand-in for TriLib (outside package): the files import its TriLibCore.Interfaces namespace but
// name none of its types; this empty class only makes the namespace exist.
namespace TriLibCore.Interfaces
{
    internal static class TriLibInterfacesNamespace
    {
    }
}
