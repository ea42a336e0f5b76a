// Stand-in for the maker's Axis.Core sequence helper IndexOf(predicate) on any sequence (callers import it through System.Linq).
namespace System.Linq
{
    using System.Collections.Generic;

    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// Index of the first element matching the predicate, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var i = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }
    }
}
