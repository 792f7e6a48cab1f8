// Stand-in for the FullSerializer library: only its namespace is named (by a using directive).
namespace FullSerializer
{
    static class Namespace
    {
    }
}
