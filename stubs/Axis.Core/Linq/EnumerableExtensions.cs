// Stand-in for the maker's Axis.Core sequence helpers (callers import them through System.Linq).
namespace System.Linq
{
    using System.Collections.Generic;

    public static partial class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate) => source.Any(predicate);

        /// <summary>
        /// Keeps the first of each group of elements the comparison calls equal.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            var kept = new List<T>();
            foreach (var item in source)
            {
                if (!kept.Any(k => equals(k, item)))
                {
                    kept.Add(item);
                    yield return item;
                }
            }
        }
    }
}
