// Stand-in for the maker's Axis.Core sequence helpers: MaxOrDefault with a function that picks the
// greater of two elements; the default value for an empty sequence.
namespace System.Linq
{
    using System.Collections.Generic;

    public static class MaxOrDefaultExtensions
    {
        public static T MaxOrDefault<T>(this IEnumerable<T> source, Func<T, T, T> greaterOf)
            => source.Any() ? source.Aggregate(greaterOf) : default(T);
    }
}
