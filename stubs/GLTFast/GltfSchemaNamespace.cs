// Stand-in for glTFast (outside package): the files import its GLTFast and GLTFast.Schema
// namespaces but name none of their types; this empty class only makes them exist.
namespace GLTFast.Schema
{
    internal static class GltfSchemaNamespace
    {
    }
}
