namespace Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Class that holds IEnumerable extensions.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Removes all items from enumerable source where predicate testing for same key evaluates as true.
        /// Only the first entry for each key in the <see cref="IEnumerable{TSource}"/> is kept.
        /// Preserve order after removal.
        /// </summary>
        /// <typeparam name="TSource">The type of the object being modified.</typeparam>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="source">The value being modified.</param>
        /// <param name="keySelector">The key selector function.</param>
        /// <returns>A new sequence of <see cref="IEnumerable{TSource}"/> with duplicate entries removed.</returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The set is filled lazily as the result is enumerated, and it is created once per
            // enumeration.
            return new[] { source }.SelectMany(items =>
            {
                var seenKeys = new HashSet<TKey>();
                // HashSet.Add returns false for a key already seen, so only the first element with
                // each key passes and the order is kept.
                return items.Where(element => seenKeys.Add(keySelector(element)));
            });
        }

        /// <summary>
        /// Converts an enumerable to a readonly list.
        /// </summary>
        /// <typeparam name="TSource">The object parameter type to be converted to readonly list.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <returns>Readonly list of type TSource.</returns>
        public static IReadOnlyList<TSource> ToReadOnlyList<TSource>(this IEnumerable<TSource> source)
        {
            // The list is copied first, so later changes to the source do not show through the
            // wrapper.
            return source.ToList().AsReadOnly();
        }

        /// <summary>
        /// Determines whether all elements of a collection have the same key.
        /// </summary>
        /// <typeparam name="TSource">The object type.</typeparam>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="keySelector">The key selector to be used for comparison.</param>
        /// <returns>True if all elements have the same key, false otherwise.</returns>
        public static bool AreEqualBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The count must be exactly 1, so an empty source returns false, while a single
            // element returns true.
            return source.DistinctBy(keySelector).Count() == 1;
        }

        /// <summary>
        /// Invokes a async transform function on each element of the given <see cref="IEnumerable{T}"/> and concatenates these results.
        /// Each enumeration of each item is wrapped in a task and awaited together concurrently.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the source.</typeparam>
        /// <typeparam name="T1">The resulting type of each transformation function.</typeparam>
        /// <param name="enumeration">The source elements to transform from.</param>
        /// <param name="func">The function that transforms an element to a task that results in a enumerable of the resulting type.</param>
        /// <returns>
        /// A task that results in a <see cref="IEnumerable{T}"/> that contains the concatenated results of the transformation function for each element in the source.
        /// </returns>
        public static async Task<IEnumerable<T1>> SelectManyAsync<T, T1>(this IEnumerable<T> enumeration, Func<T, Task<IEnumerable<T1>>> func) =>
            (await Task.WhenAll(enumeration.Select(func))).SelectMany(s => s);
    }
}
