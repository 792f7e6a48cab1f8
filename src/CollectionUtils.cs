using System.Collections.Generic;

public static class CollectionUtils
{

    /// <summary>
    /// Compares ints without boxing them, for dictionaries keyed by int.
    /// </summary>
    public class IntComparer : IEqualityComparer<int>
    {

        public static readonly IntComparer Instance = new IntComparer();

        public bool Equals(int x, int y)
        {
            return x == y;
        }

        public int GetHashCode(int value)
        {
            return value;
        }
    }
}
