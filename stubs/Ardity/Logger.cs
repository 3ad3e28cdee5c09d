// Stand-in for Ardity (outside package): its logger class, which a file only names in a using
// alias; nothing calls it, so it is empty.
namespace ArdityLib
{
    public static class Logger
    {
    }
}
