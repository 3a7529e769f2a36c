// Stand-in for the program's hidden string table, which is not part of this project.
// It decodes nothing: Get returns only a placeholder that names the id, e.g. Get(1430) is "[1430]".
namespace StringTable
{
    internal static class Strings
    {
        internal static string Get(int id)
        {
            return "[" + id + "]";
        }
    }
}
