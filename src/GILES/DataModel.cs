// StartAction imports this namespace; it holds no types.
namespace GILES.DataModel
{
}
