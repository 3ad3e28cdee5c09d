// Stand-in for Vectrosity (outside package): a file imports its namespace but names none of its
// types; this empty class only makes the namespace exist.
namespace Vectrosity
{
    internal static class VectrosityNamespace
    {
    }
}
