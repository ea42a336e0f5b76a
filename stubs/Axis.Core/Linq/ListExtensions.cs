// Stand-in for the maker's Axis.Core list helper IndexOf(predicate) (callers import it through System.Linq).
namespace System.Linq
{
    using System.Collections.Generic;

    public static class ListExtensions
    {
        /// <summary>
        /// Index of the first element matching the predicate, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IList<T> source, Func<T, bool> predicate)
        {
            for (var i = 0; i < source.Count; i++)
            {
                if (predicate(source[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
