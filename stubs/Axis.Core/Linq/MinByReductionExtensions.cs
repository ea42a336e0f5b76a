// Stand-in for the maker's Axis.Core sequence helpers: Min with a function that picks the lesser of two elements.
namespace System.Linq
{
    using System.Collections.Generic;

    public static class MinByReductionExtensions
    {
        public static T Min<T>(this IEnumerable<T> source, Func<T, T, T> lesserOf) => source.Aggregate(lesserOf);
    }
}
